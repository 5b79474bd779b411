// Stands in for the Unity engine: the scene, its objects and the frame loop that runs the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> objects = new();
		public static List<string> shown = new();
		public static int frame;
		internal static bool load, quit;
		internal static string[] input = {};
		static Action loader;
		static List<(MonoBehaviour b, IEnumerator e, int due)> routines = new();
		static HashSet<(Collider, Collider)> touching = new();

		public static void Play (Action scene) {
			loader = scene;
			frame = 0;
			quit = false;
			PlayerPrefs.prefs = null;
			Random.random = new System.Random(0);
			Load();
		}

		static void Load () {
			load = false;
			objects.Clear();
			routines.Clear();
			loader();
			foreach (var g in objects.ToArray()) if (g.active) Awake(g);
		}

		public static bool Frame (string line) {
			input = line.Split(' ');
			frame++;
			shown.Clear();
			Broadcast("FixedUpdate");
			Triggers();
			Broadcast("Update");
			foreach (var r in routines.ToArray()) if (r.due <= frame && Runs(r.b)) {
				routines.Remove(r);
				Step(r.b, r.e);
			}
			Broadcast("LateUpdate");
			Broadcast("OnGUI");
			if (load) Load();
			return !quit;
		}

		internal static void Step (MonoBehaviour b, IEnumerator e) {
			if (e.MoveNext()) routines.Add((b, e, frame + (e.Current is WaitForSeconds w ? (int)Math.Ceiling(w.seconds / 0.02f) : 1)));
		}

		internal static IEnumerable<T> Live<T> () {
			return objects.Where(g => g.active).SelectMany(g => g.components.OfType<T>());
		}

		/// <summary>
		/// Only the object with the Rigidbody gets OnTriggerEnter, and only when spheres of the two
		/// radii overlap, where Unity sends it to both objects, uses the real collider shapes and
		/// also sends stay and exit messages.
		/// </summary>
		static void Triggers () {
			var now = new HashSet<(Collider, Collider)>();
			var all = Live<Collider>().ToList();
			foreach (var a in all.Where(c => c.rigidbody)) foreach (var t in all.Where(c => c.isTrigger))
				if ((a.transform.position - t.transform.position).magnitude < a.radius + t.radius && now.Add((a, t)) && !touching.Contains((a, t))) Send(a.gameObject, "OnTriggerEnter", t);
			touching = now;
		}

		static void Broadcast (string message) {
			foreach (var g in objects.ToArray()) Send(g, message);
		}

		static void Send (GameObject g, string message, params object[] args) {
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) if (Runs(b)) {
				if (!b.started) {
					b.started = true;
					Call(b, "Start");
				}
				Call(b, message, args);
			}
		}

		static bool Runs (MonoBehaviour b) {
			return b.enabled && b.gameObject.active;
		}

		internal static void Awake (GameObject g) {
			foreach (var b in g.components.OfType<MonoBehaviour>()) Call(b, "Awake");
		}

		static void Call (MonoBehaviour b, string message, params object[] args) {
			b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
		}
	}

	public class Object {
		public string name;

		/// <summary>
		/// This is only a null check, where Unity also treats a destroyed object as false.
		/// </summary>
		public static implicit operator bool (Object o) { return o != null; }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var o = (GameObject)original;
			var g = new GameObject(o.name + "(Clone)") { layer = o.layer };
			g.transform.position = position;
			g.transform.rotation = rotation;
			foreach (var c in o.components) g.components.Add(c.Clone(g));
			Engine.Awake(g);
			return g;
		}

		/// <summary>
		/// Removes a GameObject at once and ignores any other object, unlike Unity, which also
		/// destroys components and does so at the end of the frame.
		/// </summary>
		public static void Destroy (Object obj) { Engine.objects.Remove(obj as GameObject); }
	}

	public class GameObject : Object {
		public int layer;
		public bool active = true;
		public Transform transform;
		internal List<Component> components = new();

		public GameObject (string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T> () where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public void SetActiveRecursively (bool state) {
			active = state;
			foreach (var g in Engine.objects) if (g.transform.parent == transform) g.SetActiveRecursively(state);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }

		internal Component Clone (GameObject g) {
			var c = (Component)MemberwiseClone();
			c.gameObject = g;
			if (c is Renderer r) r.material = new Material { color = r.material.color };
			return c;
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Transform parent;
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

		public Vector3 eulerAngles {
			get {
				Vector3 f = forward, r = rotation * new Vector3(1, 0, 0), u = rotation * new Vector3(0, 1, 0);
				return new Vector3(Degrees(Math.Asin(Math.Clamp(-f.y, -1, 1))), Degrees(Math.Atan2(f.x, f.z)), Degrees(Math.Atan2(r.y, u.y)));
			}
		}

		static float Degrees (double radians) { return (float)((radians * 180 / Math.PI + 360) % 360); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine (IEnumerator routine) { Engine.Step(this, routine); }
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Renderer : Component {
		public Material material;
	}

	public class Material {
		public Color color;
	}

	public class Collider : Component {
		public bool isTrigger;
		public float radius = 0.5f;
	}

	public class Rigidbody : Component {
		public bool freezeRotation;
	}
}
