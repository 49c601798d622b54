// Stand-in for the Unity engine (UnityEngine, its SceneManagement, UI and UNet Networking parts), written
// from what src/ and the start program call: a frame loop at 50 frames a second, messages, coroutines,
// prefabs, scene loads, typed keys, sphere physics and one-machine networking. It renders nothing, plays
// no sound (a sound prints its clip's name) and sends nothing over a network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool dead;

		public static bool operator == (Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);

		public static GameObject Instantiate (GameObject original) => Engine.Clone (original, original.transform.position, original.transform.rotation);
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone (original, position, rotation);
		/// <summary>
		/// Destroy casts to GameObject, so passing a Component throws here, unlike Unity, which
		/// then removes only that component.
		/// </summary>
		public static void Destroy (Object obj) => Engine.doomed.Add ((GameObject)obj);
		public static void Destroy (Object obj, float t) => Engine.Run (null, Later (obj, t));
		public static void DontDestroyOnLoad (Object target) => ((GameObject)target).kept = true;

		static IEnumerator Later (Object obj, float t)
		{
			yield return new WaitForSeconds (t);
			Destroy (obj);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> parts = new List<Component> ();
		internal bool live, kept;

		/// <summary>
		/// A GameObject built with new stays outside Engine.objects, so it never gets Start, Update
		/// or physics until Instantiate clones it, unlike Unity, where it joins the scene at once.
		/// </summary>
		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
		}

		/// <summary>
		/// AddComponent neither sends Awake nor adds the components a RequireComponent attribute
		/// names, unlike Unity, which does both.
		/// </summary>
		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T { gameObject = this };
			parts.Add (c);
			return c;
		}

		public T GetComponent<T> () => parts.OfType<T> ().FirstOrDefault ();

		internal IEnumerable<GameObject> Tree () => transform.children.SelectMany (c => c.gameObject.Tree ()).Prepend (this);

		internal void Send (string message, object arg = null)
		{
			foreach (Component c in parts.ToArray ()) {
				c.Send (message, arg);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T[] GetComponentsInChildren<T> () => gameObject.Tree ().SelectMany (g => g.parts.OfType<T> ()).ToArray ();
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();

		internal Component Copy () => (Component)MemberwiseClone ();

		internal void Send (string message, object arg = null)
		{
			for (Type t = GetType (); t != typeof (Component); t = t.BaseType) {
				MethodInfo m = t.GetMethod (message, Engine.members | BindingFlags.DeclaredOnly);
				if (m == null)
					continue;
				try {
					m.Invoke (this, m.GetParameters ().Length == 0 ? null : new[] { arg });
				} catch (TargetInvocationException e) {
					Console.WriteLine (e.InnerException.GetType ().Name + ": " + e.InnerException.Message);
				}
				return;
			}
		}
	}

	public class Transform : Component
	{
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		internal Transform parent;
		internal List<Transform> children = new List<Transform> ();

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : parent.rotation.Inverse () * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : parent.rotation.Inverse () * value; }
		}

		public Vector3 forward => rotation * Vector3.forward;
		public int childCount => children.Count;
		public Transform GetChild (int index) => children [index];

		public void SetParent (Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
			position = pos;
			rotation = rot;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool started;

		public bool enabled
		{
			get { return _enabled; }
			// Only disabling sends a message here; Unity also sends OnEnable when enabled turns
			// true and when an object is created.
			set {
				if (_enabled && !value && gameObject.live && !dead)
					Send ("OnDisable");
				_enabled = value;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print (object message) => Console.WriteLine (message);
		public void StartCoroutine (IEnumerator routine) => Engine.Run (this, routine);
		public void StopCoroutine (string methodName) => Engine.routines.RemoveAll (r => r.owner == this && r.routine.GetType ().Name.StartsWith ("<" + methodName + ">"));
	}

	/// <summary>
	/// A body only moves by its velocity, with no gravity, drag or collision response, unlike
	/// Unity's default Rigidbody, which falls under gravity.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
	}

	/// <summary>
	/// Every collider acts as a sphere of this radius around its transform, whatever shape it has
	/// in Unity.
	/// </summary>
	public class Collider : Component
	{
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public ContactPoint[] contacts;
	}

	public class Animator : Behaviour
	{
		Dictionary<int, float> _values;
		float _stepTime;
		bool _step2;

		/// <summary>
		/// string.GetHashCode can give other values on each run, unlike Unity's fixed hashes; they
		/// only agree within one run.
		/// </summary>
		public static int StringToHash (string name) => name.GetHashCode ();
		public void SetFloat (int id, float value) => (_values ??= new Dictionary<int, float> ()) [id] = value;
		public float GetFloat (string name) => _values != null && _values.TryGetValue (StringToHash (name), out float v) ? v : 0f;

		// The walk clip's events, a step every 0.3 s while Speed is above zero.
		void Update ()
		{
			if (GetFloat ("Speed") <= 0f || (_stepTime += Time.deltaTime) < 0.3f)
				return;
			_stepTime = 0f;
			gameObject.Send (_step2 ? "Step2" : "Step");
			_step2 = !_step2;
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public void Play () => Console.WriteLine ("Sound " + clip.name);
	}

	public class ParticleSystem : Component
	{
		public float duration, startLifetimeMultiplier;
		public ParticleSystem main => this;
		/// <summary>
		/// Stop does nothing here, unlike Unity, which stops emission.
		/// </summary>
		public void Stop () { }
	}

	public class Light : Behaviour { }
	public class Renderer : Behaviour { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class RequireComponent : Attribute
	{
		public RequireComponent (Type type) { }
	}

	public enum KeyCode { Space, Escape }

	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string> (), down = new HashSet<string> ();

		static int Key (string a, string b) => held.Contains (a) || held.Contains (b) ? 1 : 0;
		/// <summary>
		/// Axes jump straight to -1, 0 or 1, without Unity's smoothing.
		/// </summary>
		public static float GetAxis (string axis) => axis == "Horizontal" ? Key ("d", "right") - Key ("a", "left") : Key ("w", "up") - Key ("s", "down");
		/// <summary>
		/// Any button other than Jump reads the ctrl key here.
		/// </summary>
		public static bool GetButtonDown (string button) => down.Contains (button == "Jump" ? "space" : "ctrl");
		public static bool GetKeyDown (KeyCode key) => down.Contains (key.ToString ().ToLower ());
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 0.02 s, where Unity's deltaTime follows the real frame rate.
		/// </summary>
		public const float deltaTime = 0.02f;
		internal static int frame;
		internal static float time => frame * deltaTime;
	}

	public static class Application
	{
		internal static bool quit;
		public static void Quit () => quit = true;
	}

	public static class Mathf
	{
		// Critically damped spring toward target over about smoothTime seconds.
		public static float SmoothDamp (float current, float target, ref float currentVelocity, float smoothTime)
		{
			// There is no maxSpeed and no overshoot check, both of which Unity's SmoothDamp has.
			float omega = 2f / smoothTime, x = omega * Time.deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target, temp = (currentVelocity + omega * change) * Time.deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			return target + (change + temp) * exp;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static readonly Vector3 zero = new Vector3 (0f, 0f, 0f), up = new Vector3 (0f, 1f, 0f), forward = new Vector3 (0f, 0f, 1f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt (sqrMagnitude);
		/// <summary>
		/// A zero vector becomes NaN here, while Unity sets a vector that is too short to zero.
		/// </summary>
		public void Normalize () => this = this * (1f / magnitude);
		internal static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static readonly Quaternion identity = new Quaternion (0f, 0f, 0f, 1f);

		static Quaternion Axis (Vector3 axis, float degrees)
		{
			float h = degrees * MathF.PI / 360f, s = MathF.Sin (h) / axis.magnitude;
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, MathF.Cos (h));
		}

		public static Quaternion Euler (float x, float y, float z) => Axis (Vector3.up, y) * Axis (new Vector3 (1f, 0f, 0f), x) * Axis (Vector3.forward, z);

		public static Quaternion FromToRotation (Vector3 from, Vector3 to)
		{
			Vector3 axis = Vector3.Cross (from, to);
			float angle = MathF.Atan2 (axis.magnitude, Vector3.Dot (from, to)) * 180f / MathF.PI;
			if (axis.sqrMagnitude < 1e-8f)
				axis = Vector3.Cross (from, MathF.Abs (from.x) < 0.9f ? new Vector3 (1f, 0f, 0f) : Vector3.up);
			return angle < 1e-3f ? identity : Axis (axis, angle);
		}

		public static Quaternion LookRotation (Vector3 forward) => Euler (-MathF.Atan2 (forward.y, MathF.Sqrt (forward.x * forward.x + forward.z * forward.z)) * 180f / MathF.PI, MathF.Atan2 (forward.x, forward.z) * 180f / MathF.PI, 0f);

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			t = Math.Clamp (t, 0f, 1f);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0f) {
				b = new Quaternion (-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			float angle = MathF.Acos (Math.Min (dot, 1f)), sin = MathF.Sin (angle);
			float wa = sin < 1e-5f ? 1f - t : MathF.Sin ((1f - t) * angle) / sin, wb = sin < 1e-5f ? t : MathF.Sin (t * angle) / sin;
			return new Quaternion (a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		}

		internal Quaternion Inverse () => new Quaternion (-x, -y, -z, w);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0f) * q.Inverse ();
			return new Vector3 (r.x, r.y, r.z);
		}
	}

	class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator routine;
		public float wake;
	}

	// The engine's own part: the live objects, coroutines and the frame loop.
	static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject> (), doomed = new List<GameObject> ();
		internal static List<Routine> routines = new List<Routine> ();
		static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)> ();
		// Every instance member, private ones too, as the engine finds messages and fields.
		internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static T[] Live<T> () => objects.ToArray ().SelectMany (g => g.parts.OfType<T> ()).ToArray ();

		internal static void Run (MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner, routine = routine };
			routines.Add (r);
			Step (r);
		}

		static void Step (Routine r)
		{
			bool more = false;
			try {
				more = r.routine.MoveNext ();
			} catch (Exception e) {
				Console.WriteLine (e.GetType ().Name + ": " + e.Message);
			}
			if (more)
				r.wake = Time.time + (r.routine.Current is WaitForSeconds w ? w.seconds : 0f);
			else
				routines.Remove (r);
		}

		internal static GameObject Clone (GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject g = Copy (original, map);
			g.transform.position = position;
			g.transform.rotation = rotation;
			Component[] copies = map.Values.OfType<Component> ().ToArray ();
			foreach (Component c in copies.Where (c => !(c is Transform))) {
				for (Type t = c.GetType (); t != typeof (Object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields (Engine.members | BindingFlags.DeclaredOnly)) {
						if (f.GetValue (c) is Object o && map.TryGetValue (o, out Object n))
							f.SetValue (c, n);
					}
				}
			}
			foreach (Component c in copies) {
				c.Send ("Awake");
			}
			return g;
		}

		static GameObject Copy (GameObject original, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject (original.name) { tag = original.tag, live = true };
			objects.Add (g);
			map [original] = g;
			map [original.transform] = g.transform;
			g.transform.localPosition = original.transform.localPosition;
			g.transform.localRotation = original.transform.localRotation;
			foreach (Component c in original.parts.Skip (1)) {
				g.parts.Add ((Component)(map [c] = c.Copy ()));
			}
			foreach (Transform child in original.transform.children) {
				Transform t = Copy (child.gameObject, map).transform;
				t.parent = g.transform;
				g.transform.children.Add (t);
			}
			return g;
		}

		static void Kill (GameObject g)
		{
			if (g.dead)
				return;
			foreach (Behaviour b in g.parts.OfType<Behaviour> ()) {
				b.enabled = false;
			}
			foreach (Transform child in g.transform.children.ToArray ()) {
				Kill (child.gameObject);
			}
			g.dead = true;
			g.parts.ForEach (c => c.dead = true);
			objects.Remove (g);
		}

		internal static void Load (string scene)
		{
			foreach (GameObject g in objects.Where (g => !g.kept && g.transform.parent == null).ToArray ()) {
				Kill (g);
			}
			SceneManagement.SceneManager.current = scene;
			Object.Instantiate (SceneManagement.SceneManager.scenes [scene]);
		}

		internal static void Reset ()
		{
			foreach (GameObject g in objects.ToArray ()) {
				Kill (g);
			}
			routines.Clear ();
			doomed.Clear ();
			Time.frame = 0;
			Application.quit = false;
			SceneManagement.SceneManager.pending = null;
			Networking.NetworkServer.active = false;
		}

		internal static void Frame (Action click = null)
		{
			Time.frame++;
			foreach (Behaviour b in Live<Behaviour> ().Where (b => b.enabled && !b.started)) {
				b.started = true;
				b.Send ("Start");
			}
			click?.Invoke ();
			foreach (Behaviour b in Live<Behaviour> ().Where (b => b.started)) {
				if (b.enabled)
					b.Send ("Update");
			}
			Physics ();
			foreach (Networking.NetworkBehaviour n in Live<Networking.NetworkBehaviour> ()) {
				n.Sync ();
			}
			foreach (Routine r in routines.ToArray ()) {
				if (r.owner?.gameObject.dead == true)
					routines.Remove (r);
				else if (routines.Contains (r) && Time.time >= r.wake - 1e-4f)
					Step (r);
			}
			foreach (GameObject g in doomed.ToArray ()) {
				Kill (g);
			}
			doomed.Clear ();
			string scene = SceneManagement.SceneManager.pending;
			SceneManagement.SceneManager.pending = null;
			if (scene != null)
				Load (scene);
			Input.down.Clear ();
		}

		// Each Rigidbody moves by its velocity; colliders are spheres, and only a pair that begins to
		// overlap gets OnTriggerEnter (either one a trigger) or OnCollisionEnter.
		static void Physics ()
		{
			foreach (Rigidbody b in Live<Rigidbody> ()) {
				b.position = b.position + b.velocity * Time.deltaTime;
			}
			Collider[] cs = Live<Collider> ();
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
			// Any two colliders raise these messages, with no Rigidbody needed on either, unlike
			// Unity.
			for (int i = 0; i < cs.Length; i++) {
				for (int j = i + 1; j < cs.Length; j++) {
					Collider a = cs [i], b = cs [j];
					Vector3 d = b.transform.position - a.transform.position;
					if (d.magnitude >= a.radius + b.radius)
						continue;
					touching.Add ((a, b));
					if (_touching.Contains ((a, b)))
						continue;
					if (a.isTrigger || b.isTrigger) {
						a.gameObject.Send ("OnTriggerEnter", b);
						b.gameObject.Send ("OnTriggerEnter", a);
					} else {
						ContactPoint[] contacts = { new ContactPoint { point = a.transform.position + d * (a.radius / (a.radius + b.radius)) } };
						a.gameObject.Send ("OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = contacts });
						b.gameObject.Send ("OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = contacts });
					}
				}
			}
			_touching = touching;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject> ();
		internal static string pending, current;

		public static void LoadScene (string sceneName) => pending = sceneName;
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}
}

namespace UnityEngine.Networking
{
	/// <summary>
	/// The attribute changes nothing: a Command method runs at once on the calling machine, unlike
	/// UNet, which sends it to the server.
	/// </summary>
	[AttributeUsage (AttributeTargets.Method)]
	public class CommandAttribute : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	public static class NetworkServer
	{
		internal static bool active;
		internal static GameObject localPlayer;

		/// <summary>
		/// Spawn only prints the object's name, where UNet would create the object on every client.
		/// </summary>
		public static void Spawn (GameObject obj) => Console.WriteLine ("Spawned " + obj.name);
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		Dictionary<FieldInfo, object> _synced;

		public bool isServer => NetworkServer.active;
		public bool isLocalPlayer => ReferenceEquals (gameObject, NetworkServer.localPlayer);

		// A changed [SyncVar] calls its hook with the new value.
		internal void Sync ()
		{
			foreach (FieldInfo f in GetType ().GetFields (Engine.members)) {
				SyncVarAttribute sync = f.GetCustomAttribute<SyncVarAttribute> ();
				if (sync == null)
					continue;
				object value = f.GetValue (this);
				if ((_synced ??= new Dictionary<FieldInfo, object> ()).TryGetValue (f, out object old) && !Equals (old, value) && sync.hook != null)
					Send (sync.hook, value);
				_synced [f] = value;
			}
		}
	}

	// StartHost or StartClient spawns playerPrefab twice: this machine's player at its start position and
	// the other machine's player at the other, each facing the other.
	public class NetworkManager : MonoBehaviour
	{
		public GameObject playerPrefab;
		public Vector3[] startPositions;

		public void StartHost () => Begin (true);
		public void StartClient () => Begin (false);

		void Begin (bool host)
		{
			NetworkServer.active = host;
			Vector3 mine = startPositions [host ? 0 : 1], other = startPositions [host ? 1 : 0];
			NetworkServer.localPlayer = Instantiate (playerPrefab, mine, Quaternion.LookRotation (other - mine));
			Instantiate (playerPrefab, other, Quaternion.LookRotation (mine - other));
		}
	}
}
