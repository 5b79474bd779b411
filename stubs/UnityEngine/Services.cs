// Stands in for the Unity engine: the rest of what the scripts call, from vectors to physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		/// <summary>
		/// Time advances a fixed 0.02 per frame, unlike Unity, where it follows the time actually
		/// elapsed.
		/// </summary>
		public static float time { get { return Engine.frame * 0.02f; } }
	}

	public enum KeyCode { Space, Escape }

	public static class Input {
		public static float GetAxis (string axisName) {
			// Any name but the two mouse axes reads the w= entry, where Unity looks the axis up by
			// name in its input settings.
			var key = axisName == "Mouse X" ? "x=" : axisName == "Mouse Y" ? "y=" : "w=";
			var value = Engine.input.FirstOrDefault(s => s.StartsWith(key));
			return value == null ? 0 : float.Parse(value.Substring(2));
		}

		public static bool GetKeyDown (KeyCode key) { return Engine.input.Contains("+" + key); }
		public static bool GetKeyUp (KeyCode key) { return Engine.input.Contains("-" + key); }
	}

	public class GUILayoutOption {}

	public static class GUILayout {
		public static void Box (string text) { Engine.shown.Add("[" + text.Replace("\n", " | ") + "]"); }

		public static bool Button (string text, params GUILayoutOption[] options) {
			Engine.shown.Add("<" + text + ">");
			// Every button answers true when the frame's input holds click, where Unity returns
			// true only for the button clicked.
			return Engine.input.Contains("click");
		}

		public static GUILayoutOption Height (float height) { return new GUILayoutOption(); }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
		public static void LogWarning (object message, Object context) { Console.WriteLine("Warning: " + message); }
	}

	public static class PlayerPrefs {
		internal static Dictionary<string, int> prefs;

		static Dictionary<string, int> Prefs {
			get { return prefs ??= File.Exists("PlayerPrefs.txt") ? File.ReadAllLines("PlayerPrefs.txt").Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>(); }
		}

		public static bool HasKey (string key) { return Prefs.ContainsKey(key); }
		public static int GetInt (string key) { return Prefs.GetValueOrDefault(key); }
		public static void SetInt (string key, int value) { Prefs[key] = value; }
		public static void Save () { File.WriteAllLines("PlayerPrefs.txt", Prefs.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class Application {
		/// <summary>
		/// The name is ignored and the same scene is rebuilt at the end of the frame, where Unity
		/// loads the named level.
		/// </summary>
		public static void LoadLevel (string name) { Engine.load = true; }
		public static void Quit () { Engine.quit = true; }
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public static class Physics {
		public static bool Raycast (Vector3 origin, Vector3 direction, float distance, int layerMask) {
			return Raycast(origin, direction, out RaycastHit hit, distance, layerMask);
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			direction *= 1 / direction.magnitude;
			foreach (var c in Engine.Live<Collider>()) {
				var to = c.transform.position - origin;
				var along = Vector3.Dot(to, direction);
				var enter = along - (float)Math.Sqrt(c.radius * c.radius - Vector3.Dot(to, to) + along * along);
				if ((layerMask >> c.gameObject.layer & 1) == 1 && to.magnitude > c.radius && enter >= 0 && enter <= distance) {
					distance = enter;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public struct LayerMask {
		int value;
		static List<string> layers;

		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }

		public static int NameToLayer (string layerName) {
			layers ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "TagManager.asset")).SkipWhile(l => l.Trim() != "layers:").Skip(1).Select(l => l.Trim(' ', '-')).ToList();
			return layers.IndexOf(layerName);
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }

		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return a + b * -1; }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public override string ToString () { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler (float x, float y, float z) { return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1); }
		public static Quaternion Euler (Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		static Quaternion Axis (float degrees, float x, float y, float z) {
			var half = degrees * Math.PI / 360;
			var s = (float)Math.Sin(half);
			return new Quaternion(x * s, y * s, z * s, (float)Math.Cos(half));
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x, a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(p.x, p.y, p.z);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static float Clamp (float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
	}

	public static class Random {
		internal static System.Random random;

		public static float value { get { return (float)random.NextDouble(); } }
	}
}
