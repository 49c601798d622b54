/*
 * Plays the game through Program.Type, one typed line at a time, and checks it by reading live
 * components out of Engine and the text printed to the console. The constructor captures the
 * console and rebuilds the engine with Program.Boot, so each test starts from StartScene. Play
 * returns everything printed since then, not just the last line's output. Most tests type "space"
 * before "host" or "join", because Type only clicks those buttons while PlayScene is current.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

// Each test plays typed lines through the start program's own scenes and prefabs.
public class GameTests
{
	StringWriter _output = new StringWriter ();

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test, and output is
	/// redirected before Boot so that printing during the first load is captured too.
	/// </summary>
	public GameTests ()
	{
		Console.SetOut (_output);
		Program.Boot ();
	}

	string Play (params string[] lines)
	{
		foreach (string line in lines) {
			Program.Type (line);
		}
		return _output.ToString ();
	}

	/// <summary>
	/// Single throws unless exactly one live player has that locality, so these helpers also check
	/// the player count.
	/// </summary>
	static PlayerController Player (bool mine) => Engine.Live<PlayerController> ().Single (p => p.isLocalPlayer == mine);
	static string Label (string name) => Engine.Live<UnityEngine.UI.Text> ().Single (t => t.gameObject.name == name).text;

	[Fact]
	public void TitleLoadsPlaySceneKeepsOneGameManagerAndEscapeQuits ()
	{
		Play ("space", "join", "host");
		Assert.Equal ("PlayScene", SceneManager.current);
		Assert.Single (Engine.Live<GameManager> ());
		Play ("escape");
		Assert.True (Application.quit);
		// Boot clears Application.quit, so this escape checks quitting from StartScene as well.
		Program.Boot ();
		Play ("escape");
		Assert.True (Application.quit);
	}

	[Fact]
	public void HostAndJoinPickTheLabelsAndResetTheHits ()
	{
		Play ("space", "host");
		Assert.True (NetworkServer.active);
		Assert.Equal ("Player1", ScoreController.Instance.MyScore.gameObject.name);
		// The shots fired after hosting score a hit, as HostScoresAHitOnTheOtherPlayerWhoComesBack
		// shows, so the zero count after joining shows a reset.
		Play ("space 50", "join");
		Assert.False (NetworkServer.active);
		Assert.Equal ("Player2", ScoreController.Instance.MyScore.gameObject.name);
		Assert.Equal (0, ScoreManager.Instance.hitPlayer1);
		Assert.Equal ("0", Label ("MyScore"));
	}

	[Fact]
	public void CameraFollowsThisPlayerAndTheOtherIgnoresKeys ()
	{
		Play ("space", "host");
		Transform camera = CameraController.Instance.transform;
		// The host's player starts at z = -5, and the camera offset adds -8, giving -13.
		Assert.Equal (-13f, camera.position.z, 3);
		Play ("w 10");
		Assert.InRange (camera.position.z, -12.9f, -12.1f);
		PlayerController other = Player (false);
		Assert.False (other.enabled);
		Assert.False (other.GetComponentInChildren<Light> ().enabled);
		Assert.Equal (5f, other.transform.position.z, 3);
	}

	[Fact]
	public void MovingTurnsTowardTheMotionAndSoundsSteps ()
	{
		string output = Play ("space", "host", "w d 50");
		Transform me = Player (true).transform;
		// The player has moved 3.54 along both x and z from (0, 0, -5), which is five units along
		// the diagonal in 50 frames of 0.02 s, one second. Facing 45 is that diagonal's angle from
		// +z.
		Assert.Equal (3.54f, me.position.x, 2);
		Assert.Equal (-1.46f, me.position.z, 2);
		Assert.Equal (45f, Program.Facing (me.forward), 0);
		Assert.Equal (2f, me.GetComponentInChildren<Animator> ().GetFloat ("Speed"));
		Assert.Matches ("Sound Step\n(.|\n)*Sound Step2\n", output);
		// With no key held for twenty frames, the facing stays at 45.
		Play ("20");
		Assert.Equal (45f, Program.Facing (me.forward), 0);
	}

	[Fact]
	public void SpaceFiresOneFanAndShotsExpire ()
	{
		Play ("space", "host", "space");
		ShotController[] shots = Engine.Live<ShotController> ();
		float facing = Program.Facing (Player (true).transform.forward);
		// Relative to the player's facing, the rounded headings must form a fan of five shots 20
		// degrees apart.
		Assert.Equal (new[] { -40f, -20f, 0f, 20f, 40f }, shots.Select (s => MathF.Round (Program.Facing (s.GetComponent<Rigidbody> ().velocity) - facing + 180f) % 360f - 180f).OrderBy (a => a));
		Assert.All (shots, s => Assert.Equal (10f, s.GetComponent<Rigidbody> ().velocity.magnitude, 3));
		Play ("space 50");
		Assert.Equal (4, Engine.Live<ShotController> ().Length);
		Assert.All (Engine.Live<ShotController> (), s => Assert.Equal (0f, s.transform.position.y));
		Play ("200");
		Assert.Empty (Engine.Live<ShotController> ());
		// Two hundred more frames, four seconds, remove every shot, while four trail particle
		// components stay live.
		Assert.Equal (4, Engine.Live<ShotParticleController> ().Length);
	}

	[Fact]
	public void CtrlThrowsOneFlareThatSoundsOnContact ()
	{
		// ctrl is pressed twice, on two lines, yet only one flare is live.
		string output = Play ("space", "host", "ctrl", "ctrl 49");
		Assert.Single (Engine.Live<BengalController> ());
		Assert.Contains ("Sound Bounce", output);
		Assert.Equal (0f, Engine.Live<BengalController> () [0].transform.position.y);
		Play ("190");
		Assert.Single (Engine.Live<BengalController> ());
		// The flare lasts about 240 frames but not 260, so it ends between roughly 4.8 and 5.2
		// seconds after the throw.
		Play ("20");
		Assert.Empty (Engine.Live<BengalController> ());
	}

	[Fact]
	public void HostScoresAHitOnTheOtherPlayerWhoComesBack ()
	{
		string output = Play ("space", "host", "space 50");
		Assert.Equal (1, ScoreManager.Instance.hitPlayer1);
		Assert.Equal ("1", Label ("Player1"));
		Assert.Equal ("1", Label ("MyScore"));
		PlayerController other = Player (false);
		Assert.False (other.GetComponentInChildren<Renderer> ().enabled);
		// These lines are printed by NetworkServer.Spawn with each object's name.
		Assert.Contains ("Spawned Smoke\nSpawned DieSound", output);
		Assert.Single (Engine.Live<DestroyOnSound> ());
		// Eighty frames, 1.6 s, later the other player is shown again at its start position and
		// the die sound object is gone.
		Play ("80");
		Assert.True (other.GetComponentInChildren<Renderer> ().enabled);
		Assert.Equal (new Vector3 (0f, 0f, 5f), other.transform.position);
		Assert.Empty (Engine.Live<DestroyOnSound> ());
		// After joining, this machine is player 2 at z = 5, so its hits leave hitPlayer1 at 0 but
		// still hide the other player.
		Play ("join", "space 50");
		Assert.Equal (0, ScoreManager.Instance.hitPlayer1);
		Assert.False (Player (false).GetComponentInChildren<Renderer> ().enabled);
	}

	[Fact]
	public void ShotBarrelExplodesAndHitsThisPlayer ()
	{
		// s moves the host's player toward -z and turns it to face the barrel at z = -10.5, so the
		// next fan reaches that barrel.
		Play ("space", "host", "s 25");
		// Engine only runs the clone that Instantiate makes. The clone sits at z = -12.5, which is
		// 2 units past the barrel and inside the explosion's 3-unit trigger radius.
		GameObject dummy = new GameObject ("Dummy") { tag = "Player" };
		dummy.AddComponent<Collider> ();
		UnityEngine.Object.Instantiate (dummy, new Vector3 (0f, 0f, -12.5f), Quaternion.identity);
		string output = Play ("space 20");
		Assert.Single (Engine.Live<BarrelController> ());
		Assert.Single (Engine.Live<ExpTrigger> ());
		Assert.DoesNotContain ("Exception", output);
		Assert.Equal (1, ScoreManager.Instance.hitPlayer2);
		Assert.Equal ("1", Label ("Player2"));
		Assert.Equal ("1", Label ("EnemyScore"));
		Play ("100");
		Assert.Empty (Engine.Live<ExpTrigger> ());
	}

	[Fact]
	public void TrapAndShotContactsMakeWaves ()
	{
		string output = Play ("space", "host", "space 50");
		Assert.Contains ("Sound Bounce", output);
		Assert.Single (Engine.Live<WavesController> ());
		// a moves the player toward -x, onto the trap at (-3, 0, -5).
		output = Play ("a 25");
		Assert.Contains ("Spawned Waves", output);
		Play ("175");
		Assert.Empty (Engine.Live<WavesController> ());
		Play ("join", "a 25", "s 100");
		Assert.Equal (-5f, Player (true).transform.position.z, 2);
		Assert.Empty (Engine.Live<WavesController> ());
	}
}
