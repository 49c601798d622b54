// Start program for the Unity stand-in: does the engine's part, building the prefabs and the two scenes
// from src/'s components (blank placeholders where Unity has art), loading StartScene and playing typed keys.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scenes here are root GameObjects that Engine.Load clones, unlike Unity, where a scene is an
/// asset loaded by SceneManager.
/// </summary>
public static class Program
{
	static void Main ()
	{
		Boot ();
		string line;
		while (!Application.quit && (line = Console.ReadLine ()) != null) {
			Console.WriteLine (Type (line));
		}
	}

	static GameObject Make (string name, GameObject parent = null, float x = 0f, float z = 0f)
	{
		GameObject g = new GameObject (name);
		g.transform.position = new Vector3 (x, 0f, z);
		g.transform.SetParent (parent?.transform);
		return g;
	}

	static AudioSource Sound (GameObject g, string clip, float length = 0.5f)
	{
		AudioSource source = g.AddComponent<AudioSource> ();
		source.clip = new AudioClip { name = clip, length = length };
		return source;
	}

	static ParticleSystem Particles (GameObject g, float duration, float lifetime)
	{
		ParticleSystem particles = g.AddComponent<ParticleSystem> ();
		particles.duration = duration;
		particles.startLifetimeMultiplier = lifetime;
		return particles;
	}

	static Text Label (GameObject parent, string name)
	{
		Text text = Make (name, parent).AddComponent<Text> ();
		text.text = "0";
		return text;
	}

	static GameObject Projectile (string name, float radius)
	{
		GameObject g = Make (name);
		g.AddComponent<Rigidbody> ();
		g.AddComponent<Collider> ().radius = radius;
		GameObject trail = Make (name + "Particles", g);
		Particles (trail, 1f, 1f);
		trail.AddComponent<ShotParticleController> ();
		return g;
	}

	public static void Boot ()
	{
		Engine.Reset ();
		GameObject waves = Make ("Waves");
		Particles (waves, 2f, 1.5f);
		waves.AddComponent<WavesController> ();

		GameObject shot = Projectile ("Shot", 0.05f);
		shot.tag = "Shot";
		ShotController shotController = shot.AddComponent<ShotController> ();
		shotController.wavesInstantiate = waves;
		shotController.bounceSource = Sound (shot, "Bounce");

		GameObject flare = Projectile ("Flare", 0.05f);
		flare.AddComponent<BengalController> ().bounceSource = Sound (flare, "Bounce");

		GameObject explosion = Make ("Explosion");
		Collider blast = explosion.AddComponent<Collider> ();
		blast.radius = 3f;
		blast.isTrigger = true;
		explosion.AddComponent<ExpTrigger> ();

		GameObject dieSound = Make ("DieSound");
		Sound (dieSound, "Die", 1.5f);
		dieSound.AddComponent<DestroyOnSound> ();

		GameObject player = Make ("Player");
		player.tag = "Player";
		player.AddComponent<Rigidbody> ();
		player.AddComponent<Collider> ();
		PlayerController playerController = player.AddComponent<PlayerController> ();
		playerController.shotInstantiate = shot;
		playerController.bengalInstantiate = flare;
		playerController.smokeInstantiate = Make ("Smoke");
		playerController.dieSoundInstantiate = dieSound;
		playerController.shootingPoint = Make ("ShootingPoint", player, 0f, 1f).transform;
		player.AddComponent<SetupLocalPlayer> ();
		GameObject model = Make ("Model", player);
		model.AddComponent<Animator> ();
		CharacterAnimationScript steps = model.AddComponent<CharacterAnimationScript> ();
		steps.stepSource = Sound (model, "Step");
		steps.stepSource2 = Sound (model, "Step2");
		model.AddComponent<Renderer> ();
		model.AddComponent<Light> ();

		GameObject gm = Make ("GM");
		gm.AddComponent<GameManager> ();

		GameObject start = Make ("StartScene");
		start.AddComponent<StartController> ();
		start.AddComponent<LevelManager> ().GM = gm;

		GameObject play = Make ("PlayScene");
		play.AddComponent<LevelManager> ().GM = gm;
		NetworkController network = play.AddComponent<NetworkController> ();
		network.playerPrefab = player;
		// Start positions are plain Vector3 values, unlike Unity's NetworkManager, which takes
		// them from Transforms marked with NetworkStartPosition.
		network.startPositions = new[] { new Vector3 (0f, 0f, -5f), new Vector3 (0f, 0f, 5f) };
		play.AddComponent<ScoreManager> ();
		ScoreController score = play.AddComponent<ScoreController> ();
		score.player1Txt = Label (play, "Player1");
		score.player2Txt = Label (play, "Player2");
		Label (play, "MyScore").gameObject.AddComponent<UpdateMyScore> ();
		Label (play, "EnemyScore").gameObject.AddComponent<UpdateEnemyScore> ();
		Make ("Camera", play).AddComponent<CameraController> ().offsetPlayer = new Vector3 (0f, 10f, -8f);
		foreach (float z in new[] { -10.5f, 10.5f }) {
			GameObject barrel = Make ("Barrel", play, 0f, z);
			barrel.tag = "Barrel";
			barrel.AddComponent<Collider> ();
			barrel.AddComponent<BarrelController> ().explosionInstantiate = explosion;
		}
		GameObject trap = Make ("Trap", play, -3f, -5f);
		trap.AddComponent<Collider> ();
		trap.AddComponent<TrapController> ().wavesInstantiate = waves;

		SceneManager.scenes ["StartScene"] = start;
		SceneManager.scenes ["PlayScene"] = play;
		Engine.Load ("StartScene");
	}

	// A line names the keys held and how many frames (1 if none); host and join click PlayScene's
	// buttons inside the first frame, and run until the new players have started.
	public static string Type (string line)
	{
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		bool host = words.Contains ("host");
		Action click = null;
		if ((host || words.Contains ("join")) && SceneManager.current == "PlayScene")
			click = () => GameManager.Instance.StartGame (host);
		int frames = words.Select (w => int.TryParse (w, out int n) ? n : 0).Append (click == null ? 1 : 3).Max ();
		Input.held.UnionWith (words);
		Input.down.UnionWith (words);
		for (int i = 0; i < frames && !Application.quit; i++) {
			Engine.Frame (i == 0 ? click : null);
		}
		Input.held.Clear ();
		return Status ();
	}

	internal static float Facing (Vector3 direction) => (MathF.Atan2 (direction.x, direction.z) * 180f / MathF.PI + 360f) % 360f;

	static string Status ()
	{
		string status = SceneManager.current;
		PlayerController[] players = Engine.Live<PlayerController> ();
		if (players.Length > 0)
			status += NetworkServer.active ? " host" : " client";
		foreach (PlayerController p in players.OrderBy (p => !p.isLocalPlayer)) {
			status += $" | {(p.isLocalPlayer ? "me" : "other")} {p.transform.position} facing {Facing (p.transform.forward):F0}"
				+ (p.GetComponentInChildren<Renderer> ().enabled ? " shown" : " hidden");
		}
		foreach (Text t in Engine.Live<Text> ()) {
			status += $" | {t.gameObject.name} {t.text}";
		}
		foreach (CameraController c in Engine.Live<CameraController> ()) {
			status += $" | camera {c.transform.position}";
		}
		return status;
	}
}
