// Stand-in for Unity's 2D physics (Physics2D, Collider2D family, Rigidbody2D, Collision2D) and the few 3D bits the
// game touches (CharacterController): axis-aligned bounds, simple Euler integration.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		// World axis-aligned box around a local box, through the object's scale, rotation and position.
		internal static Bounds WorldBox(Transform t, Bounds local)
		{
			Vector3 pos = t.position, scale = t.lossyScale;
			Quaternion rot = t.rotation;
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, pos.z), hi = new Vector3(float.MinValue, float.MinValue, pos.z);
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -local.extents.x : local.extents.x, (i & 2) == 0 ? -local.extents.y : local.extents.y, 0);
				Vector3 w = pos + rot * Vector3.Scale(corner, scale);
				lo.x = Mathf.Min(lo.x, w.x); lo.y = Mathf.Min(lo.y, w.y);
				hi.x = Mathf.Max(hi.x, w.x); hi.y = Mathf.Max(hi.y, w.y);
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		// Enabled colliders on active scene objects, in creation order.
		static List<Collider2D> Live()
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		// The collider whose bounds hold the point; nearest the camera (lowest z) wins, ties go to the newest.
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D best = null;
			float bestZ = 0;
			foreach (Collider2D c in Live())
			{
				if (!c.OverlapPoint(point)) continue;
				float z = c.transform.position.z;
				if (best == null || z < bestZ || (z == bestZ && c.GetInstanceID() > best.GetInstanceID())) { best = c; bestZ = z; }
			}
			return best;
		}

		// One fixed step: integrate dynamic bodies, then report overlaps that began this step.
		internal static void Simulate(float step)
		{
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
				if (rb.gameObject.activeInHierarchy) rb.Integrate(step);
			List<Collider2D> cols = Live();
			// Triggers are dropped and overlapping bodies are never pushed apart, so
			// OnTriggerEnter2D is never sent and bodies pass through each other, unlike Unity,
			// which resolves contacts and sends trigger messages.
			cols.RemoveAll(c => c.isTrigger);
			var dynamic = new bool[cols.Count];
			var box = new Bounds[cols.Count];
			for (int i = 0; i < cols.Count; i++)
			{
				Rigidbody2D r = cols[i].attachedRigidbody;
				dynamic[i] = r != null && !r.isKinematic;
				box[i] = cols[i].bounds;
			}
			var now = new HashSet<(Collider2D, Collider2D)>();
			var begun = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
			{
				if (!dynamic[i]) continue;
				for (int j = 0; j < cols.Count; j++)
				{
					if ((dynamic[j] && j <= i) || cols[j].gameObject == cols[i].gameObject) continue;
					Bounds ba = box[i], bb = box[j];
					if (ba.min.x > bb.max.x || bb.min.x > ba.max.x || ba.min.y > bb.max.y || bb.min.y > ba.max.y) continue;
					var pair = i < j ? (cols[i], cols[j]) : (cols[j], cols[i]);
					now.Add(pair);
					if (!touching.Contains(pair)) begun.Add(pair);
				}
			}
			touching = now;
			foreach (var (a, b) in begun)
			{
				if (a != null && b != null) EngineHost.SendMessageToBehaviours(a.gameObject, "OnCollisionEnter2D", new Collision2D());
				if (a != null && b != null) EngineHost.SendMessageToBehaviours(b.gameObject, "OnCollisionEnter2D", new Collision2D());
			}
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		/// <summary>
		/// Only the collider's own object is searched, unlike Unity, which also finds a Rigidbody2D
		/// on a parent.
		/// </summary>
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
		public Bounds bounds { get { return Physics2D.WorldBox(transform, LocalBox()); } }
		public bool OverlapPoint(Vector2 p)
		{
			Bounds b = bounds;
			return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
		}
		internal abstract Bounds LocalBox();

		// The local box of the object's sprite, or null when it shows none.
		internal Bounds? SpriteBox()
		{
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr == null || sr.sprite == null) return null;
			return sr.sprite.bounds;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2? _size;
		// Unset size follows the sprite shown when first measured, as Unity sizes a new collider to its sprite.
		public Vector2 size
		{
			get { if (_size == null) FitSprite(); return _size.Value; }
			set { _size = value; }
		}
		void FitSprite()
		{
			Bounds? s = SpriteBox();
			_size = s.HasValue ? (Vector2)s.Value.size : Vector2.one;
			if (s.HasValue && offset == Vector2.zero) offset = s.Value.center;
		}
		internal override Bounds LocalBox() { Vector2 s = size; return new Bounds(offset, s); }
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points;
		/// <summary>
		/// The polygon counts as its axis-aligned bounding box, so points and overlaps in the box's
		/// empty corners count as hits, unlike Unity, which tests the polygon's shape.
		/// </summary>
		internal override Bounds LocalBox()
		{
			if (points == null || points.Length == 0) return SpriteBox() ?? new Bounds(Vector3.zero, Vector2.one);
			Vector2 lo = points[0], hi = points[0];
			foreach (Vector2 p in points)
			{
				lo = new Vector2(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y));
				hi = new Vector2(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y));
			}
			return new Bounds((Vector2)((lo + hi) * 0.5f + offset), hi - lo);
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;   // degrees per second
		public bool isKinematic;
		public float mass = 1f, gravityScale = 1f, drag = 0f, angularDrag = 0.05f;
		Vector2 force;
		float torque;

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
		}
		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg; else torque += t;
		}
		public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
		{
			AddForce(f, mode);
			Vector2 r = position - (Vector2)transform.position;
			AddTorque(r.x * f.y - r.y * f.x, mode);
		}

		// Unit inertia per unit mass; forces and torque last one step, as in Unity.
		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += (force / mass + gravity * gravityScale) * dt;
				angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
				velocity *= 1f / (1f + drag * dt);
				angularVelocity *= 1f / (1f + angularDrag * dt);
			}
			force = Vector2.zero;
			torque = 0;
			if (velocity == Vector2.zero && angularVelocity == 0) return;
			transform.position += (Vector3)(velocity * dt);
			if (angularVelocity != 0) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
		}
		static Vector2 gravity { get { return Physics2D.gravity; } }
	}

	public class Collision2D
	{
		/// <summary>
		/// It carries no contact, collider or velocity data, unlike Unity's Collision2D.
		/// </summary>
		internal Collision2D() { }
	}

	public class CharacterController : Component
	{
		public CollisionFlags Move(Vector3 motion)
		{
			// The motion is applied in full with no collision, and the result is always None,
			// unlike Unity, which stops at colliders and reports the sides that were hit.
			transform.position += motion;
			return CollisionFlags.None;
		}
	}
}
