// Engine stand-in: renderers, materials, cameras, particles and other looks; they keep their values and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Texture : Object { }
	public class Sprite : Object { }

	public class Material : Object {
		public Color color = Color.white;
		public int renderQueue = 2000;
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material () { name = ""; }
		public Material (Material source) {
			name = source.name; color = source.color; renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}
		public void SetColor (string property, Color value) { if (property == "_Color") color = value; colors[property] = value; }
		public void SetTextureOffset (string property, Vector2 offset) { offsets[property] = offset; }
		public Vector2 GetTextureOffset (string property) { return offsets.TryGetValue(property, out Vector2 o) ? o : Vector2.zero; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] shared = new Material[0];
		bool instanced;
		public Material sharedMaterial {
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new[] { value }; instanced = false; }
		}
		/// <summary>
		/// Both getters hand out the renderer's own array, so writing into it changes the renderer,
		/// whereas Unity returns a copy of the array.
		/// </summary>
		public Material[] sharedMaterials { get { return shared; } set { shared = value; instanced = false; } }
		/// <summary>Per-renderer copies named "&lt;name&gt; (Instance)", made on first use.</summary>
		public Material[] materials {
			get {
				if (!instanced) {
					shared = shared.Select(m => { Material copy = m == null ? new Material() : new Material(m); copy.name = (m == null ? "" : m.name) + " (Instance)"; return copy; }).ToArray();
					instanced = true;
				}
				return shared;
			}
			set { sharedMaterials = value; }
		}
		public Material material {
			get { if (shared.Length == 0) shared = new Material[1]; return materials[0]; }
			set { sharedMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class LineRenderer : Renderer {
		readonly Dictionary<int, Vector3> points = new Dictionary<int, Vector3>();
		public void SetPosition (int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition (int index) { return points.TryGetValue(index, out Vector3 p) ? p : Vector3.zero; }
	}

	public class Projector : Behaviour {
		public Material material;
		public float farClipPlane = 100, nearClipPlane = 0.1f;
	}
	public class ReflectionProbe : Behaviour { }

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		/// <summary>The first active camera tagged "MainCamera".</summary>
		public static Camera main {
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}
		public Ray ScreenPointToRay (Vector3 p) {
			float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * 2, w = h * Screen.width / Screen.height;
			Vector3 d = new Vector3((p.x / Screen.width - 0.5f) * w, (p.y / Screen.height - 0.5f) * h, 1);
			return new Ray(transform.position, transform.TransformDirection(d));
		}
	}

	public struct GradientColorKey {
		public Color color; public float time;
		public GradientColorKey (Color color, float time) { this.color = color; this.time = time; }
	}
	public struct GradientAlphaKey {
		public float alpha, time;
		public GradientAlphaKey (float alpha, float time) { this.alpha = alpha; this.time = time; }
	}
	public class Gradient {
		public GradientColorKey[] colorKeys = new GradientColorKey[0];
		public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
		public void SetKeys (GradientColorKey[] colors, GradientAlphaKey[] alphas) { colorKeys = colors; alphaKeys = alphas; }
	}

	public class ParticleSystem : Component {
		bool playing;
		public int emitted;
		internal bool colorOverLifetimeEnabled;
		internal Gradient colorOverLifetimeGradient;
		public struct ColorOverLifetimeModule {
			internal ParticleSystem system;
			public bool enabled { get { return system.colorOverLifetimeEnabled; } set { system.colorOverLifetimeEnabled = value; } }
			public Gradient color { get { return system.colorOverLifetimeGradient; } set { system.colorOverLifetimeGradient = value; } }
		}
		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }
		public bool isPlaying { get { return playing; } }
		public void Play () { playing = true; }
		public void Stop () { playing = false; }
		/// <summary>
		/// Emit only adds to the counter; no particles are made, and it works whether or not the
		/// system is playing.
		/// </summary>
		public void Emit (int count) { emitted += count; }
	}
}
