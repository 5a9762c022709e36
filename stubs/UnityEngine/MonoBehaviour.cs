// Stand-in for the Unity engine: scripts, coroutines and the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// A script. The engine calls its own Awake, Start and Update, and runs its coroutines.
	/// </summary>
	public class MonoBehaviour : Component {
		internal bool started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		/// <summary>Runs the routine at once up to its first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			var c = new Coroutine(routine);
			if (c.Step()) {
				routines.Add(c);
			}
			return c;
		}

		/// <summary>Stops a routine that StartCoroutine started.</summary>
		public void StopCoroutine(Coroutine routine) {
			routines.Remove(routine);
		}

		internal void Call(string method) {
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	/// <summary>A running routine.</summary>
	public sealed class Coroutine {
		readonly IEnumerator _routine;
		internal Func<bool> ready;

		internal Coroutine(IEnumerator routine) {
			_routine = routine;
		}

		/// <summary>Runs up to the next yield; false once the routine has ended.</summary>
		internal bool Step() {
			if (!_routine.MoveNext()) {
				return false;
			}
			int frame = Host.frame;
			ready = _routine.Current is YieldInstruction y ? y.ready : () => Host.frame > frame;
			return true;
		}
	}

	/// <summary>What a routine waits for.</summary>
	public class YieldInstruction {
		internal Func<bool> ready;
	}

	/// <summary>Resumes once the seconds have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		public WaitForSeconds(float seconds) {
			float end = Time.time + seconds;
			ready = () => Time.time >= end;
		}
	}

	/// <summary>Resumes in the first frame where the predicate is true.</summary>
	public sealed class WaitUntil : YieldInstruction {
		public WaitUntil(Func<bool> predicate) {
			ready = predicate;
		}
	}

	/// <summary>
	/// The host's part of the engine, for the start and the tests: empties the scene, holds keys and
	/// the mouse button, and runs frames.
	/// </summary>
	public static class Host {
		internal static readonly List<Component> components = new List<Component>();
		internal static int frame;

		/// <summary>Empties the scene and lets go of every key.</summary>
		public static void Clear() {
			components.Clear();
			Input.held.Clear();
			Input.mouseHeld = false;
		}

		/// <summary>Holds a key down or releases it.</summary>
		public static void Key(KeyCode key, bool held) {
			if (held ? Input.held.Add(key) : Input.held.Remove(key)) {
				(held ? Input.down : Input.up).Add(key);
			}
		}

		/// <summary>Places the mouse at a screen point and holds or releases its button.</summary>
		public static void Mouse(bool held, Vector3 position) {
			Input.mouseHeld = held;
			Input.mousePosition = position;
		}

		/// <summary>
		/// Runs one frame: Start for the scripts not yet started, Update for every active script, then
		/// the coroutines that are ready.
		/// </summary>
		public static void Frame(float deltaTime) {
			frame++;
			Time.time += deltaTime;
			Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
			for (int i = 0; i < components.Count; i++) {
				if (components[i] is MonoBehaviour b && !b.started && Live(b)) {
					b.started = true;
					b.Call("Start");
				}
			}
			var behaviours = components.OfType<MonoBehaviour>().Where(b => b.started).ToList();
			foreach (var b in behaviours.Where(Live)) {
				b.Call("Update");
			}
			foreach (var b in behaviours) {
				foreach (var r in b.routines.ToList()) {
					if (Live(b) && b.routines.Contains(r) && r.ready() && !r.Step()) {
						b.routines.Remove(r);
					}
				}
			}
			components.RemoveAll(c => c.destroyed);
			Input.down.Clear();
			Input.up.Clear();
		}

		internal static void Awake(Component c) {
			(c as MonoBehaviour)?.Call("Awake");
		}

		/// <summary>Not destroyed, and active in the scene.</summary>
		internal static bool Live(Component c) {
			return c && c.gameObject.activeInHierarchy;
		}
	}
}
