// Engine stand-in: plain physics. Rigidbodies keep velocity and forces and move by their velocity each
// frame; colliders give world boxes for raycasts; contacts are sent by the host, not detected.
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1, maxAngularVelocity = 7;
		public bool isKinematic, freezeRotation;
		public RigidbodyConstraints constraints;
		bool sleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce (Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce (float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		/// <summary>
		/// Velocity changes at once here, while Unity applies added forces during the next physics
		/// step.
		/// </summary>
		public void AddForce (Vector3 force, ForceMode mode) {
			if (isKinematic) return;
			velocity += Change(force, mode);
			sleeping = false;
		}
		public void AddTorque (Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque (Vector3 torque, ForceMode mode) {
			if (isKinematic || freezeRotation) return;
			angularVelocity = Vector3.ClampMagnitude(angularVelocity + Change(torque, mode), maxAngularVelocity);
			sleeping = false;
		}
		Vector3 Change (Vector3 f, ForceMode mode) {
			switch (mode) {
			case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
			case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
			case ForceMode.Impulse: return f / mass;
			default: return f;
			}
		}
		public bool IsSleeping () { return sleeping; }
		public void Sleep () { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp () { sleeping = false; }

		/// <summary>
		/// Only velocity and angular velocity move the body: there is no gravity, drag or collision
		/// response, and the position and rotation flags in constraints have no effect, unlike
		/// Unity, where gravity is on by default and constraints freeze those axes.
		/// </summary>
		internal void Move (float dt) {
			if (isKinematic || sleeping) return;
			transform.position += velocity * dt;
			if (!freezeRotation && angularVelocity.sqrMagnitude > 0)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public class PhysicMaterial : Object {
		public PhysicMaterial () { }
		public PhysicMaterial (string name) { this.name = name; }
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
		PhysicMaterial shared, instance;
		public PhysicMaterial sharedMaterial { get { return shared; } set { shared = value; instance = null; } }
		/// <summary>A per-collider copy named "&lt;name&gt; (Instance)".</summary>
		public PhysicMaterial material {
			get {
				if (instance == null) {
					instance = shared == null ? new PhysicMaterial("Default") : (PhysicMaterial)shared.MemberwiseCopy();
					instance.name = (shared == null ? "Default" : shared.name) + " (Instance)";
					shared = instance;
				}
				return instance;
			}
			set { sharedMaterial = value; }
		}
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		// A ray that starts inside a collider does not detect it, as in the engine.
		internal virtual bool Hit (Ray ray, out float distance) { distance = 0; return !bounds.Contains(ray.origin) && bounds.IntersectRay(ray, out distance); }
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); } }
	}
	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * 2 * WorldRadius); } }
		internal override bool Hit (Ray ray, out float distance) {
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			distance = 0;
			if (c <= 0) return false;
			float disc = b * b - c;
			if (b > 0 || disc < 0) return false;
			distance = -b - Mathf.Sqrt(disc);
			return true;
		}
	}
	/// <summary>
	/// A mesh collider has no mesh here: it hits as the unit box scaled by lossyScale from the base
	/// Collider, unlike Unity, which tests against the mesh itself.
	/// </summary>
	public class MeshCollider : Collider { }

	public struct ContactPoint {
		public Vector3 point, normal;
		public ContactPoint (Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
	}

	/// <summary>Built by the host and sent with OnCollisionEnter/Stay/Exit.</summary>
	public class Collision {
		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public Collision (Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts) {
			this.collider = collider; this.relativeVelocity = relativeVelocity; this.contacts = contacts;
		}
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4;
		public static bool Raycast (Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(new Ray(origin, direction), out hit, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { return Raycast(new Ray(origin, direction), out hit, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction triggers) { return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask, triggers); }
		public static bool Raycast (Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		/// <summary>The nearest enabled collider the ray meets within maxDistance on the mask's layers.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction triggers) {
			hit = new RaycastHit();
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				float d;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && triggers == QueryTriggerInteraction.Ignore) continue;
				if (!c.Hit(ray, out d) || d > best) continue;
				best = d; found = true;
				// The normal is always the reversed ray direction, not the surface normal at the
				// hit point that Unity reports.
				hit.collider = c; hit.distance = d; hit.point = ray.GetPoint(d); hit.normal = -ray.direction;
			}
			return found;
		}
	}
}
