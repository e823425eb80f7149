// Stand-in for Unity's engine API (UnityEngine): plain physics. Colliders are axis-aligned boxes or
// spheres in world space that rays are tested against; Rigidbody holds values, nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// The distance along the ray to where it enters this collider; a ray starting inside does not hit.
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				// Size is scaled per axis, but the box stays aligned with the world axes, so a
				// rotated transform neither turns nor grows it; in Unity the bounds enclose the
				// rotated box and raycasts hit the box as rotated.
				return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z))));
			}
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Bounds b = bounds;
			if (b.Contains(ray.origin))
				return false;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
				float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float la = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
				float ha = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
				if (Math.Abs(da) < 1e-9f)
				{
					if (oa < la || oa > ha)
						return false;
					continue;
				}
				float t1 = (la - oa) / da, t2 = (ha - oa) / da;
				float entry = Math.Min(t1, t2), exit = Math.Max(t1, t2);
				if (entry > near)
				{
					near = entry;
					normal = new Vector3(axis == 0 ? -Math.Sign(da) : 0, axis == 1 ? -Math.Sign(da) : 0, axis == 2 ? -Math.Sign(da) : 0);
				}
				far = Math.Min(far, exit);
				if (near > far || far < 0)
					return false;
			}
			distance = near;
			return near >= 0;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2)); }
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0)
				return false;
			float bb = Vector3.Dot(m, ray.direction);
			float disc = bb * bb - cc;
			if (bb > 0 || disc < 0)
				return false;
			distance = -bb - (float)Math.Sqrt(disc);
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	// What a contact message (OnCollisionEnter) hands on: the collider that was met. The host sends it.
	public class Collision
	{
		public Collision(Collider collider) { this.collider = collider; }
		public Collider collider { get; private set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = Cast(ray, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, maxDistance, layerMask).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = Cast(ray, maxDistance, layerMask);
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
				results[i] = hits[i];
			return count;
		}

		// Enabled colliders on active objects in the layer mask that the ray enters, nearest first.
		static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (var go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (var collider in go.GetComponents<Collider>())
				{
					if (collider.enabled && collider.Intersect(ray, out float distance, out Vector3 normal) && distance <= maxDistance)
						hits.Add(new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = collider });
				}
			}
			// Sorting puts the nearest hit first, so RaycastNonAlloc fills its array in distance
			// order; Unity gives no order for RaycastNonAlloc results.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1;
		public bool isKinematic { get; set; }

		public void AddForce(Vector3 force)
		{
			// Velocity changes at once by force / mass, which Unity does only for
			// ForceMode.Impulse; Unity's default mode applies the force over a physics step.
			if (!isKinematic)
				velocity += force / mass;
		}

		// A push away from the explosion, falling off linearly to nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 offset = transform.position - explosionPosition;
			float distance = offset.magnitude;
			if (explosionRadius > 0 && distance > explosionRadius)
				return;
			float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
			AddForce(offset.normalized * (explosionForce * falloff));
		}

		public void AddTorque(float x, float y, float z)
		{
			// Torque is divided by mass here, where Unity works through the body's inertia tensor.
			if (!isKinematic)
				angularVelocity += new Vector3(x, y, z) / mass;
		}
	}
}
