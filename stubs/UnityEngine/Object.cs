// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Anything that lives in the scene. It tests true while it has not been destroyed.
	/// </summary>
	public class Object {
		/// <summary>The object's name.</summary>
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) {
			return !(o is null) && !o.destroyed;
		}

		/// <summary>
		/// Clones the original's game object with its components and children. Fields that point into
		/// the cloned hierarchy point at the clone's counterparts.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			var source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var clones = new Dictionary<Object, Object>();
			var clone = Clone(source, null, clones);
			foreach (var pair in clones) {
				if (pair.Key is Component from && !(from is Transform)) {
					for (var type = from.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType) {
						foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							var value = field.GetValue(from);
							field.SetValue(pair.Value, value is Object o && clones.TryGetValue(o, out var counterpart) ? counterpart : value);
						}
					}
				}
			}
			foreach (var g in clone.Tree().Where(g => g.activeInHierarchy)) {
				g.components.ForEach(Host.Awake);
			}
			return (T)clones[original];
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> clones) {
			var g = new GameObject(source.name) { layer = source.layer, activeSelf = source.activeSelf };
			clones[source] = g;
			clones[source.transform] = g.transform;
			g.transform.position = source.transform.position;
			g.transform.parent = parent;
			foreach (var c in source.components.Where(c => !(c is Transform))) {
				clones[c] = g.Add((Component)System.Activator.CreateInstance(c.GetType()));
			}
			foreach (var child in source.transform.children) {
				Clone(child.gameObject, g.transform, clones);
			}
			return g;
		}

		/// <summary>
		/// Takes a game object out of the scene with its children, or a component off its object.
		/// </summary>
		public static void Destroy(Object obj) {
			if (obj is GameObject g) {
				g.transform.parent = null;
				foreach (var o in g.Tree()) {
					o.destroyed = true;
					o.components.ForEach(c => c.destroyed = true);
				}
			} else if (obj is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}

		/// <summary>Destroys at once, as Destroy does.</summary>
		public static void DestroyImmediate(Object obj) {
			Destroy(obj);
		}

		/// <summary>The first active T in the scene, or null.</summary>
		public static T FindObjectOfType<T>() where T : Object {
			return Host.components.Where(Host.Live).OfType<T>().FirstOrDefault();
		}
	}

	/// <summary>A named object in the scene that holds components.</summary>
	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		/// <summary>The object's place and parent.</summary>
		public Transform transform { get; }
		/// <summary>The physics layer.</summary>
		public int layer;
		/// <summary>Its own active state; its parents may still make it inactive.</summary>
		public bool activeSelf { get; internal set; } = true;
		/// <summary>Active, and so are all its parents.</summary>
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		/// <summary>Makes the object active or inactive.</summary>
		public void SetActive(bool value) {
			activeSelf = value;
		}

		/// <summary>Adds a component, awakened at once when the object is active.</summary>
		public T AddComponent<T>() where T : Component, new() {
			var c = Add(new T());
			if (activeInHierarchy) {
				Host.Awake(c);
			}
			return c;
		}

		internal T Add<T>(T c) where T : Component {
			c.gameObject = this;
			components.Add(c);
			Host.components.Add(c);
			return c;
		}

		/// <summary>The first component of type T, or null.</summary>
		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		internal IEnumerable<GameObject> Tree() {
			return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));
		}
	}

	/// <summary>A part of a game object.</summary>
	public class Component : Object {
		/// <summary>The object this component is part of.</summary>
		public GameObject gameObject { get; internal set; }
		/// <summary>The object's transform.</summary>
		public Transform transform { get { return gameObject.transform; } }

		/// <summary>The first component of type T on the same object, or null.</summary>
		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		/// <summary>The T components of this object and its descendants, active ones.</summary>
		public T[] GetComponentsInChildren<T>() {
			return gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		/// <summary>The first T on this object or, failing that, on its parents.</summary>
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parent) {
				var c = t.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default(T);
		}
	}

	/// <summary>Where an object stands, and its parent and children.</summary>
	public class Transform : Component {
		Vector3 _position;
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>The world position; setting it moves the children with it.</summary>
		public Vector3 position {
			get { return _position; }
			set {
				var delta = value - _position;
				foreach (var g in gameObject.Tree()) {
					g.transform._position = g.transform._position + delta;
				}
			}
		}

		/// <summary>The parent, or null for a root; the world position is kept.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
			}
		}
	}
}
