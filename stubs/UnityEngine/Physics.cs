// Stand-in for the Unity engine (not Unity itself): 2D colliders, raycasts and trigger messages; 3D rigidbody and collider as state holders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal Vector3 Center
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
			}
		}

		/// <summary>World-space half extents of the shape's bounding box.</summary>
		internal abstract Vector2 HalfExtents { get; }
		internal abstract bool Contains(Vector2 point);

		/// <summary>Distance along the ray to the shape, or -1; 0 when the origin is inside.</summary>
		internal abstract float Intersect(Vector2 origin, Vector2 dir, float distance);

		internal bool Usable { get { return enabled_ && !destroyed && go.activeInHierarchy; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal override Vector2 HalfExtents
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// Rotation is ignored, so the box stays aligned with the world axes; Unity's box
				// turns with its transform.
				return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
			}
		}

		internal override bool Contains(Vector2 p)
		{
			Vector3 c = Center;
			Vector2 h = HalfExtents;
			return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
		}

		internal override float Intersect(Vector2 o, Vector2 d, float distance)
		{
			if (Contains(o))
				return 0f;
			Vector3 c = Center;
			Vector2 h = HalfExtents;
			float tMin = 0f, tMax = distance;
			float[] origin = { o.x, o.y }, dir = { d.x, d.y }, lo = { c.x - h.x, c.y - h.y }, hi = { c.x + h.x, c.y + h.y };
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(dir[i]) < 1e-9f)
				{
					if (origin[i] < lo[i] || origin[i] > hi[i])
						return -1f;
					continue;
				}
				float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax)
					return -1f;
			}
			return tMin;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}

		internal override Vector2 HalfExtents { get { return new Vector2(WorldRadius, WorldRadius); } }

		internal override bool Contains(Vector2 p)
		{
			Vector3 c = Center;
			float dx = p.x - c.x, dy = p.y - c.y, r = WorldRadius;
			return dx * dx + dy * dy <= r * r;
		}

		internal override float Intersect(Vector2 o, Vector2 d, float distance)
		{
			if (Contains(o))
				return 0f;
			Vector3 c = Center;
			float len = (float)Math.Sqrt(d.x * d.x + d.y * d.y);
			float dx = d.x / len, dy = d.y / len, ox = o.x - c.x, oy = o.y - c.y, r = WorldRadius;
			float b = ox * dx + oy * dy, disc = b * b - (ox * ox + oy * oy - r * r);
			if (disc < 0)
				return -1f;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0 && t <= distance ? t : -1f;
		}
	}

	public struct RaycastHit2D
	{
		/// <summary>
		/// Only the collider is set; Unity's hit also carries the point, normal, distance and
		/// fraction.
		/// </summary>
		public Collider2D collider { get; internal set; }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static IEnumerable<Collider2D> Colliders
		{
			get { return Scene.Live.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.Usable).ToList(); }
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			var dir = new Vector2(direction.x / len, direction.y / len);
			var hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (Collider2D c in Colliders)
			{
				float t = c.Intersect(origin, dir, distance);
				if (t >= 0 && t < best)
				{
					best = t;
					hit = new RaycastHit2D { collider = c };
				}
			}
			return hit;
		}

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D ca && b is CircleCollider2D cb)
			{
				Vector3 d = ca.Center - cb.Center;
				float r = ca.WorldRadius + cb.WorldRadius;
				return d.x * d.x + d.y * d.y <= r * r;
			}
			CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
			BoxCollider2D box = a as BoxCollider2D ?? b as BoxCollider2D;
			if (circle != null && box != null)
			{
				Vector3 c = circle.Center, bc = box.Center;
				Vector2 h = box.HalfExtents;
				float nx = Mathf.Clamp(c.x, bc.x - h.x, bc.x + h.x), ny = Mathf.Clamp(c.y, bc.y - h.y, bc.y + h.y);
				float r = circle.WorldRadius;
				return (c.x - nx) * (c.x - nx) + (c.y - ny) * (c.y - ny) <= r * r;
			}
			Vector3 ac = a.Center, bc2 = b.Center;
			Vector2 ah = a.HalfExtents, bh = b.HalfExtents;
			return Math.Abs(ac.x - bc2.x) <= ah.x + bh.x && Math.Abs(ac.y - bc2.y) <= ah.y + bh.y;
		}

		/// <summary>Sends OnTriggerEnter2D to both objects of each pair that starts to overlap while one of them is a trigger.</summary>
		internal static void CheckTriggers()
		{
			// Only Enter is sent, never Stay or Exit, and no Rigidbody2D is needed; Unity sends
			// trigger messages only when at least one of the pair has one.
			List<Collider2D> all = Colliders.ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a, b))
						continue;
					now.Add((a, b));
					if (touching.Contains((a, b)))
						continue;
					if (a.Usable)
						Messages.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
					if (b.Usable)
						Messages.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
				}
			touching.Clear();
			touching.UnionWith(now);
		}

		internal static void Forget() { touching.Clear(); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		public float maxAngularVelocity = 7f;
		public Vector3 angularVelocity;

		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			// The torque acts on world axes with no inertia, and Impulse adds like VelocityChange;
			// Unity turns relative torque into local axes and scales Force and Impulse by the
			// inertia tensor.
			angularVelocity += mode == ForceMode.Acceleration || mode == ForceMode.Force ? torque * Time.deltaTime : torque;
			if (angularVelocity.magnitude > maxAngularVelocity)
				angularVelocity = angularVelocity * (maxAngularVelocity / angularVelocity.magnitude);
		}
	}
}
