// Stand-in for the Unity engine: the components the game uses: texts, renderers, sounds, the camera
// and the raycast that finds what it looks at.
using System.Linq;

namespace UnityEngine {
	/// <summary>A text shown in the world.</summary>
	public class TextMesh : Component {
		public string text;
	}

	/// <summary>A colour of a renderer.</summary>
	public class Material {
		public Color color;
	}

	/// <summary>Draws an object; each renderer has its own material.</summary>
	public class Renderer : Component {
		public Material material { get; } = new Material();
	}

	/// <summary>A blank sound of some length.</summary>
	public class AudioClip : Object {
		/// <summary>The length in seconds.</summary>
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Plays a clip; it is playing until the clip's length has run.</summary>
	public class AudioSource : Component {
		float _end;
		public AudioClip clip;

		public void Play() {
			_end = Time.time + clip.length;
		}

		public bool isPlaying { get { return Time.time < _end; } }
	}

	/// <summary>A unit box around its object, that a raycast can hit.</summary>
	public class Collider : Component {
	}

	/// <summary>A set of layers.</summary>
	public struct LayerMask {
		int _mask;

		public static implicit operator int(LayerMask m) {
			return m._mask;
		}

		public static implicit operator LayerMask(int mask) {
			return new LayerMask { _mask = mask };
		}
	}

	/// <summary>A ray from the camera, straight down.</summary>
	public struct Ray {
		public Vector3 origin;
	}

	/// <summary>What a raycast hit.</summary>
	public struct RaycastHit {
		public Collider collider;
	}

	/// <summary>
	/// The camera looks straight down, one pixel per world unit, its 40x30 pixels centred on it.
	/// </summary>
	public class Camera : Component {
		public Ray ScreenPointToRay(Vector3 point) {
			var p = transform.position;
			return new Ray { origin = new Vector3(p.x - 20 + point.x, p.y, p.z - 15 + point.y) };
		}
	}

	/// <summary>Raycasts against the colliders.</summary>
	public static class Physics {
		/// <summary>Finds the nearest collider below the ray's origin on a layer in the mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
			hit = default(RaycastHit);
			var o = ray.origin;
			foreach (var c in Host.components.OfType<Collider>().Where(c => Host.Live(c) && (layerMask & 1 << c.gameObject.layer) != 0)) {
				var p = c.transform.position;
				float distance = o.y - p.y - .5f;
				if (Mathf.Abs(o.x - p.x) <= .5f && Mathf.Abs(o.z - p.z) <= .5f && distance >= 0 && distance <= maxDistance) {
					maxDistance = distance;
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}
	}
}

namespace UnityEngine.UI {
	/// <summary>A text on the screen's interface.</summary>
	public class Text : MonoBehaviour {
		public string text;
	}
}
