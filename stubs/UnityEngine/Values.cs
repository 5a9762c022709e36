// Stand-in for the Unity engine: vectors, colours, maths, randomness, time, input and the console.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>A point or direction in the world.</summary>
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		/// <summary>
		/// Turns a towards b as directions, the angle and the length interpolated; t is clamped to 0..1.
		/// </summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t = Math.Clamp(t, 0f, 1f);
			double la = Length(a), lb = Length(b);
			double angle = Math.Acos(Math.Clamp((a.x * b.x + a.y * b.y + a.z * b.z) / (la * lb), -1, 1));
			double sin = Math.Sin(angle);
			if (sin < 1e-6) {
				return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
			}
			double length = la + (lb - la) * t;
			double wa = Math.Sin((1 - t) * angle) / sin * length / la, wb = Math.Sin(t * angle) / sin * length / lb;
			return new Vector3((float)(a.x * wa + b.x * wb), (float)(a.y * wa + b.y * wb), (float)(a.z * wa + b.z * wb));
		}

		static double Length(Vector3 v) {
			return Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
		}
	}

	/// <summary>A pair of values.</summary>
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>A colour.</summary>
	public struct Color {
		public float r, g, b, a;

		public static Color red { get { return new Color { r = 1, a = 1 }; } }
		public static Color green { get { return new Color { g = 1, a = 1 }; } }
	}

	/// <summary>Float maths.</summary>
	public static class Mathf {
		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static int CeilToInt(float f) {
			return (int)Math.Ceiling(f);
		}
	}

	/// <summary>Random numbers.</summary>
	public static class Random {
		static readonly System.Random _random = new System.Random();

		/// <summary>From min up to max, max excluded.</summary>
		public static int Range(int min, int max) {
			return _random.Next(min, max);
		}

		/// <summary>From min to max.</summary>
		public static float Range(float min, float max) {
			return min + (float)_random.NextDouble() * (max - min);
		}

		/// <summary>From 0 to 1.</summary>
		public static float value { get { return (float)_random.NextDouble(); } }
	}

	/// <summary>The frame's time, set by each frame.</summary>
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
	}

	/// <summary>The keys the game reads.</summary>
	public enum KeyCode {
		None = 0,
		Escape,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		F15,
	}

	/// <summary>The keys and the mouse, as the host holds them.</summary>
	public static class Input {
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static bool mouseHeld;

		/// <summary>The mouse's screen point.</summary>
		public static Vector3 mousePosition { get; internal set; }

		/// <summary>True while the key is held.</summary>
		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}

		/// <summary>True only in the frame the key went down.</summary>
		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}

		/// <summary>True only in the frame the key went up.</summary>
		public static bool GetKeyUp(KeyCode key) {
			return up.Contains(key);
		}

		/// <summary>True while the mouse's button 0 is held.</summary>
		public static bool GetMouseButton(int button) {
			return button == 0 && mouseHeld;
		}
	}

	/// <summary>The running program.</summary>
	public static class Application {
		/// <summary>Raised by Quit.</summary>
		public static event Action quitting;

		public static void Quit() {
			quitting?.Invoke();
		}
	}

	/// <summary>The console.</summary>
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	/// <summary>A heading over fields in the inspector.</summary>
	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) {
		}
	}

	/// <summary>Lets a script run in the editor too.</summary>
	public class ExecuteInEditMode : Attribute {
	}
}
