// Engine stand-in: rigidbodies, sphere and box colliders (axis-aligned bounds), triggers and raycasts.
// No contact response: bodies pass through each other, as the game only uses triggers and rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		internal Vector3 force;
		internal bool hasMove;
		internal Vector3 moveTarget;

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				case ForceMode.VelocityChange: velocity += f; break;
			}
		}
		/// <summary>
		/// Here Force and Impulse torque are divided by the mass, and Force and Acceleration change
		/// the angular velocity at once by one fixed step's worth. Unity instead divides by the
		/// body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Impulse) angularVelocity += t / mass;
			else if (mode == ForceMode.VelocityChange) angularVelocity += t;
			else angularVelocity += (mode == ForceMode.Force ? t / mass : t) * Time.fixedDeltaTime;
		}
		public void MovePosition(Vector3 p)
		{
			hasMove = true;
			moveTarget = p;
		}

		internal void Integrate(float dt)
		{
			if (hasMove) { transform.position = moveTarget; hasMove = false; }
			if (isKinematic) { force = Vector3.zero; return; }
			if (useGravity) velocity += Physics.gravity * dt;
			velocity += force * dt;
			force = Vector3.zero;
			transform.position += velocity * dt;
			float speed = angularVelocity.magnitude;
			if (speed > 0) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		internal bool isEnabled = true;
		public bool isTrigger;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		internal virtual bool Sphere(out Vector3 c, out float r) { c = Vector3.zero; r = 0; return false; }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		internal override bool Sphere(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return true;
		}
		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Sphere(out Vector3 c, out float r);
			min = c - Vector3.one * r;
			max = c + Vector3.one * r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		/// <summary>
		/// The box stays aligned to the world axes whatever the transform's rotation. Unity's box
		/// collider turns with its object, so a rotated box covers a different region here than in
		/// Unity.
		/// </summary>
		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 half = 0.5f * new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z));
			Vector3 c = transform.TransformPoint(center);
			min = c - half;
			max = c + half;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly bool[,] ignored = new bool[32, 32];
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static readonly List<(Collider, Collider)> contactOrder = new List<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeSelf || !Engine.InScene(go)) continue;
				foreach (Component c in go.components) if (c is Collider col && col.isEnabled && !col.destroyed) list.Add(col);
			}
			return list;
		}

		// One fixed step: bodies move, then triggers are told of what they touch.
		internal static void Step(float dt)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeSelf || !Engine.InScene(go)) continue;
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null) rb.Integrate(dt);
			}
			List<Collider> all = ActiveColliders();
			List<(Collider, Collider)> now = new List<(Collider, Collider)>();
			foreach (Collider trigger in all)
			{
				if (!trigger.isTrigger) continue;
				foreach (Collider other in all)
				{
					// A trigger is never tested against another trigger here. Unity sends trigger
					// messages between two triggers when one of them has a rigidbody.
					if (other.isTrigger || ignored[trigger.gameObject.layer, other.gameObject.layer]) continue;
					Rigidbody a = trigger.attachedRigidbody, b = other.attachedRigidbody;
					if ((a == null && b == null) || (a != null && a == b)) continue;
					if (Overlap(trigger, other)) now.Add((trigger, other));
				}
			}
			HashSet<(Collider, Collider)> nowSet = new HashSet<(Collider, Collider)>(now);
			foreach (var pair in contactOrder.ToArray())
			{
				if (nowSet.Contains(pair)) continue;
				contacts.Remove(pair);
				contactOrder.Remove(pair);
				Tell(pair, "OnTriggerExit");
			}
			foreach (var pair in now)
			{
				if (!Alive(pair)) continue;
				if (contacts.Add(pair))
				{
					contactOrder.Add(pair);
					Tell(pair, "OnTriggerEnter");
				}
				if (Alive(pair)) Tell(pair, "OnTriggerStay");
			}
		}

		static bool Alive((Collider, Collider) pair)
		{
			return pair.Item1.gameObject.activeSelf && pair.Item2.gameObject.activeSelf && !pair.Item1.destroyed && !pair.Item2.destroyed;
		}

		static void Tell((Collider, Collider) pair, string message)
		{
			if (!Alive(pair)) return;
			Engine.SendMessage(pair.Item1.gameObject, message, pair.Item2, SendMessageOptions.DontRequireReceiver, true);
			if (!Alive(pair)) return;
			Engine.SendMessage(pair.Item2.gameObject, message, pair.Item1, SendMessageOptions.DontRequireReceiver, true);
		}

		// A deactivated or destroyed object leaves its contacts without an exit.
		internal static void Forget(GameObject go)
		{
			foreach (var pair in contactOrder.ToArray())
			{
				if (pair.Item1.gameObject != go && pair.Item2.gameObject != go && !(pair.Item1.gameObject.destroyed || pair.Item2.gameObject.destroyed)) continue;
				contacts.Remove(pair);
				contactOrder.Remove(pair);
			}
		}

		internal static void Forget(Collider col)
		{
			foreach (var pair in contactOrder.ToArray())
			{
				if (pair.Item1 != col && pair.Item2 != col) continue;
				contacts.Remove(pair);
				contactOrder.Remove(pair);
			}
		}

		static bool Overlap(Collider a, Collider b)
		{
			bool sa = a.Sphere(out Vector3 ca, out float ra), sb = b.Sphere(out Vector3 cb, out float rb);
			if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
			if (sa || sb)
			{
				Collider box = sa ? b : a;
				Vector3 c = sa ? ca : cb;
				float r = sa ? ra : rb;
				box.Bounds(out Vector3 min, out Vector3 max);
				Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
				return (p - c).sqrMagnitude <= r * r;
			}
			a.Bounds(out Vector3 amin, out Vector3 amax);
			b.Bounds(out Vector3 bmin, out Vector3 bmax);
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool hit = false;
			foreach (Collider col in ActiveColliders())
			{
				if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
				// A ray whose origin lies inside a sphere or box hits it at distance 0 here. Unity
				// does not report colliders that the ray starts inside.
				float t = col.Sphere(out Vector3 c, out float r) ? RaySphere(origin, dir, c, r) : RayBox(origin, dir, col);
				if (t < 0 || t > best) continue;
				best = t;
				hit = true;
				hitInfo = new RaycastHit { collider = col, distance = t, point = origin + dir * t };
			}
			return hit;
		}

		static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - r * r;
			if (cc > 0 && b > 0) return -1;
			float disc = b * b - cc;
			if (disc < 0) return -1;
			return Mathf.Max(0f, -b - Mathf.Sqrt(disc));
		}

		static float RayBox(Vector3 o, Vector3 d, Collider box)
		{
			box.Bounds(out Vector3 min, out Vector3 max);
			float tmin = 0f, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return -1;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				if (tmin > tmax) return -1;
			}
			return tmin;
		}
	}
}
