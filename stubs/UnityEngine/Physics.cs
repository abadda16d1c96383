// Stand-in for the Unity engine (not the engine itself): colliders, rigidbodies and the queries the
// scripts make. Nothing collides by itself: the host sends trigger and collision messages. Raycasts and
// overlap tests see enabled box colliders as axis-aligned boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p) { return p == Vector3.Max(min, Vector3.Min(max, p)); }
		public Vector3 ClosestPoint(Vector3 p) { return Vector3.Max(min, Vector3.Min(max, p)); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
		}
		public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public Vector3 angularVelocity = Vector3.zero;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public float drag;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// The position changes at once, whereas Unity applies MovePosition during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }

		/// <summary>
		/// Gravity and velocity move the body even when isKinematic is set, and drag is never
		/// applied, whereas Unity leaves kinematic bodies to scripts and slows bodies by their
		/// drag.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
			if (angularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider?.transform; } }
		public Rigidbody rigidbody { get { return collider?.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	/// <summary>What the host hands to `OnCollisionEnter`: the other collider and the contacts.</summary>
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Vector3 relativeVelocity;
		public Collision(Collider other) { collider = other; }
		public Collision(Collider other, params ContactPoint[] contacts) { collider = other; this.contacts = contacts; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);

		static IEnumerable<BoxCollider> Boxes(int mask)
		{
			return Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>()
				.Where(b => b.enabled && b.gameObject.activeInHierarchy && (mask & (1 << b.gameObject.layer)) != 0);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int mask)
		{
			return Raycast(new Ray(origin, direction), out hit, distance, mask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			return Raycast(new Ray(origin, direction), out hit, distance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int mask)
		{
			return Raycast(new Ray(origin, direction), out RaycastHit hit, distance, mask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }

		/// <summary>The nearest box the ray enters within the distance (slab test).</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int mask)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (BoxCollider box in Boxes(mask))
			{
				Bounds b = box.bounds;
				float tMin = 0f, tMax = distance;
				Vector3 n = Vector3.zero;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = ray.origin[i], d = ray.direction[i];
					if (Mathf.Abs(d) < 1e-8f) { miss = o < b.min[i] || o > b.max[i]; continue; }
					float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
					float sign = -1f;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; sign = 1f; }
					if (t1 > tMin) { tMin = t1; n = Vector3.zero; n[i] = sign; }
					tMax = Mathf.Min(tMax, t2);
					miss = tMin > tMax;
				}
				// A ray that starts inside a box hits it at distance 0 with the normal opposite
				// the ray, whereas Unity does not report colliders whose inside holds the origin.
				if (miss || (found && tMin >= hit.distance)) continue;
				found = true;
				hit = new RaycastHit { point = ray.GetPoint(tMin), normal = n == Vector3.zero ? -ray.direction : n, distance = tMin, collider = box };
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, ~0); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int mask)
		{
			return Boxes(mask).Where(b => (b.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).Cast<Collider>().ToArray();
		}
	}
}
