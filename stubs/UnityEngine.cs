// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events): only the members
// that the game's scripts and the start call, with the engine rules that they rest on. Player is the
// host's side of it: the scenes, the frame loop and the keys pressed this frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool m_destroyed;

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator == (Object a, Object b) {
			bool aNull = ReferenceEquals (a, null) || a.m_destroyed;
			bool bNull = ReferenceEquals (b, null) || b.m_destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }

		// Takes effect at the end of the frame.
		public static void Destroy (Object obj) { Player.destroyed.Add ((GameObject)obj); }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = ((GameObject)original).Copy (null);
			copy.transform.localPosition = position;
			copy.transform.m_angle = rotation.angle;
			return copy;
		}

		public static T FindObjectOfType<T> () where T : Object { return FindObjectsOfType<T> ().FirstOrDefault (); }

		public static T[] FindObjectsOfType<T> () where T : Object {
			return Player.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.m_components).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object {
		internal List<Component> m_components = new List<Component> ();
		private bool m_active = true;
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Player.objects.Add (this);
		}

		public bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { m_active = value; }
		public T GetComponent<T> () { return m_components.OfType<T> ().FirstOrDefault (); }
		public T AddComponent<T> () where T : Component, new () { return (T)Add (new T ()); }

		private Component Add (Component component) {
			component.gameObject = this;
			m_components.Add (component);
			return component;
		}

		// Copies the object with its children and its components' field values.
		internal GameObject Copy (Transform parent) {
			GameObject copy = new GameObject (name);
			copy.m_active = m_active;
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.m_angle = transform.m_angle;
			foreach (Component component in m_components.Skip (1))
				copy.Add (component.Clone ());
			foreach (Transform child in transform)
				child.gameObject.Copy (copy.transform);
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		/// <summary>
		/// MemberwiseClone copies fields as they stand, so a field pointing at another object in
		/// the copied hierarchy keeps pointing at the original, unlike Unity, which points it at
		/// the matching copy.
		/// </summary>
		internal Component Clone () { return (Component)MemberwiseClone (); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_started;

		/// <summary>
		/// Frame calls only Start and Update through this method, so Awake, OnEnable and OnDestroy
		/// are never sent in this stub, unlike Unity.
		/// </summary>
		internal void Call (string method) {
			MethodInfo info = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null)
				info.Invoke (this, null);
		}
	}

	// Positions and turns in the plane: a rotation is an angle about z.
	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		internal float m_angle;
		private Transform m_parent;
		private List<Transform> m_children = new List<Transform> ();

		public Transform parent {
			get { return m_parent; }
			set {
				// Setting parent keeps localPosition, so the world position shifts with the new
				// parent, unlike Unity, where this setter keeps the world position.
				if (m_parent != null)
					m_parent.m_children.Remove (this);
				m_parent = value;
				if (value != null)
					value.m_children.Add (this);
			}
		}

		private float angle { get { return m_angle + (m_parent == null ? 0 : m_parent.angle); } }

		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.position + Turn (localPosition, m_parent.angle); }
			set { localPosition = m_parent == null ? value : Turn (value - m_parent.position, -m_parent.angle); }
		}

		public Quaternion rotation { get { return new Quaternion { angle = angle }; } }
		/// <summary>
		/// Only z is used, as a plane angle, and x and y are ignored, unlike Unity, which turns
		/// about all three axes.
		/// </summary>
		public void Rotate (float x, float y, float z) { m_angle += z; }
		public IEnumerator GetEnumerator () { return m_children.ToList ().GetEnumerator (); }

		private static Vector3 Turn (Vector3 v, float degrees) {
			double r = degrees * Math.PI / 180;
			return new Vector3 ((float)(v.x * Math.Cos (r) - v.y * Math.Sin (r)), (float)(v.x * Math.Sin (r) + v.y * Math.Cos (r)), v.z);
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
	}

	public struct Quaternion {
		public float angle;
		public static Quaternion identity;
	}

	public struct Color {
		public float r, g, b, a;
	}

	public static class Mathf {
		public static float Round (float f) { return (float)Math.Round (f); }
	}

	public static class Random {
		private static System.Random s_random = new System.Random ();
		// max is left out
		public static int Range (int min, int max) { return s_random.Next (min, max); }
	}

	public static class Time {
		public static float timeScale = 1;
		// scaled by timeScale
		public static float deltaTime;
	}

	public enum KeyCode { LeftArrow, RightArrow, UpArrow, DownArrow, P }

	public static class Input {
		public static bool GetKeyDown (KeyCode key) { return Player.keys.Contains (key); }
		/// <summary>
		/// This is true in the frame a key is pressed, like GetKeyDown, unlike Unity, where
		/// GetKeyUp is true in the frame the key is released.
		/// </summary>
		public static bool GetKeyUp (KeyCode key) { return Player.keys.Contains (key); }
	}

	public static class Debug {
		public static void Log (object message) { Console.Error.WriteLine (message); }
	}

	public class AsyncOperation {
		public bool isDone;
	}

	public static class Application {
		public static void LoadLevel (string name) { Player.m_nextScene = name; }
		/// <summary>
		/// The returned operation's isDone stays false, unlike Unity, where it turns true once
		/// loading ends.
		/// </summary>
		public static AsyncOperation LoadLevelAsync (string name) { LoadLevel (name); return new AsyncOperation (); }
		public static void Quit () { Player.running = false; }
	}

	public static class Resources {
		public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();

		/// <summary>
		/// The type is ignored, unlike Unity, which filters by it; a path that is not registered
		/// gives null, as in Unity.
		/// </summary>
		public static Object Load (string path, Type type) {
			GameObject prefab;
			prefabs.TryGetValue (path, out prefab);
			return prefab;
		}
	}

	public class SpriteRenderer : Component {
		public Color color;
	}

	public class Canvas : Behaviour {
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public bool isPlaying;
		public void Play () { isPlaying = true; Debug.Log (gameObject.name + ": sound plays"); }
		public void Pause () { isPlaying = false; Debug.Log (gameObject.name + ": sound paused"); }
		public void PlayOneShot (AudioClip clip) { Debug.Log (gameObject.name + ": sound " + clip.name); }
	}

	// The engine's default platform: a local user and what was reported, kept in memory.
	public static class Social {
		public static LocalUser localUser = new LocalUser ();
		public static List<string> scores = new List<string> ();
		public static List<string> achievements = new List<string> ();

		public static void ReportScore (long score, string board, Action<bool> callback) {
			scores.Add (board + " " + score);
			callback (true);
		}

		public static void ReportProgress (string id, double progress, Action<bool> callback) {
			achievements.Add (id + " " + progress);
			callback (true);
		}

		public static void ShowLeaderboardUI () { Console.WriteLine ("Leaderboard: " + string.Join (", ", scores)); }
		public static void ShowAchievementsUI () { Console.WriteLine ("Achievements: " + string.Join (", ", achievements)); }
	}

	public class LocalUser {
		public bool authenticated;

		public void Authenticate (Action<bool> callback) {
			authenticated = true;
			callback (true);
		}
	}

	public static class Player {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		public static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		public static bool running = true;
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<GameObject> destroyed = new List<GameObject> ();
		internal static string m_nextScene;

		// Takes an object out of the scene, so that it stays as an asset to instantiate.
		public static GameObject MakePrefab (GameObject root) {
			objects.Remove (root);
			foreach (Transform child in root.transform)
				MakePrefab (child.gameObject);
			return root;
		}

		public static void Load (string scene) {
			foreach (GameObject o in objects.ToList ())
				Kill (o);
			destroyed.Clear ();
			scenes[scene] ();
		}

		// Start runs once before a behaviour's first Update; destroys and a scene load come last.
		public static void Frame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			// one enabled during the frame waits for the next
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ().Where (b => b.enabled).ToList ()) {
				if (b.enabled && b.gameObject.activeInHierarchy) {
					if (!b.m_started) {
						b.m_started = true;
						b.Call ("Start");
					}
					b.Call ("Update");
				}
			}
			keys.Clear ();
			foreach (GameObject o in destroyed.ToList ())
				Kill (o);
			destroyed.Clear ();
			if (m_nextScene != null) {
				string scene = m_nextScene;
				m_nextScene = null;
				Load (scene);
			}
		}

		private static void Kill (GameObject o) {
			o.transform.parent = null;
			foreach (Transform child in o.transform)
				Kill (child.gameObject);
			o.m_destroyed = true;
			o.m_components.ForEach (c => c.m_destroyed = true);
			objects.Remove (o);
		}
	}
}

namespace UnityEngine.Events {

	public class UnityEvent {
		private Action m_calls;
		public void AddListener (Action call) { m_calls += call; }
		public void Invoke () { if (m_calls != null) m_calls (); }
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
	}

	public class Button : Behaviour {
		public Events.UnityEvent onClick = new Events.UnityEvent ();
	}
}
