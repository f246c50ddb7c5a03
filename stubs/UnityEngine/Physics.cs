// Stand-in for Unity's colliders and physics queries. Boxes are axis-aligned (rotation is ignored);
// Physics/Physics2D test rays and circles against the enabled box colliders on active objects;
// each frame, overlapping 2D boxes get OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D (every
// 2D box counts as a trigger, as the game's colliders are).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; }

		public Collider() { enabled = true; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		public BoxCollider() { size = Vector3.one; }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public Vector2 size { get; set; }

		public BoxCollider2D() { size = new Vector2(1f, 1f); }
	}

	public static class Physics
	{
		/// <summary>
		/// Unity's Physics.Raycast does not report a collider that the ray starts inside, and it
		/// skips the Ignore Raycast layer. In this stub, a box around the origin is hit at distance
		/// 0, because the slab test starts near at 0, and no layer is left out.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach (Object found in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)found;
				float distance;
				if (!box.enabled || !PhysicsBox.Hit(box.transform, box.center, box.size, ray.origin, ray.direction, true, out distance) || distance >= nearest) continue;
				nearest = distance;
				hitInfo.collider = box;
				hitInfo.point = ray.GetPoint(distance);
			}
			return (object)hitInfo.collider != null;
		}
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D hit = new RaycastHit2D();
			float nearest = distance;
			foreach (BoxCollider2D box in Boxes(layerMask))
			{
				float hitDistance;
				if (!PhysicsBox.Hit(box.transform, box.center, box.size, origin, direction.normalized, false, out hitDistance) || hitDistance > nearest) continue;
				nearest = hitDistance;
				hit.collider = box;
				hit.point = origin + direction.normalized * hitDistance;
			}
			return hit;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (BoxCollider2D box in Boxes(layerMask))
			{
				Vector3 min, max;
				PhysicsBox.Extent(box.transform, box.center, box.size, out min, out max);
				Vector2 closest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
				if ((closest - point).sqrMagnitude <= radius * radius) found.Add(box);
			}
			return found.ToArray();
		}

		static readonly List<KeyValuePair<BoxCollider2D, BoxCollider2D>> contacts = new List<KeyValuePair<BoxCollider2D, BoxCollider2D>>();

		/// <summary>Called by the frame loop: trigger messages for the pairs of boxes that began, went on or stopped overlapping.</summary>
		internal static void StepContacts()
		{
			List<BoxCollider2D> boxes = Boxes(-1);
			List<KeyValuePair<BoxCollider2D, BoxCollider2D>> now = new List<KeyValuePair<BoxCollider2D, BoxCollider2D>>();
			Vector3[] min = new Vector3[boxes.Count], max = new Vector3[boxes.Count];
			for (int i = 0; i < boxes.Count; i++) PhysicsBox.Extent(boxes[i].transform, boxes[i].center, boxes[i].size, out min[i], out max[i]);
			// Unity sends 2D trigger messages only when one collider of the pair has a
			// Rigidbody2D. In this stub, any two enabled boxes on different objects get them as
			// soon as their extents touch, and touching edges count.
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
					if ((object)boxes[i].gameObject != boxes[j].gameObject && min[i].x <= max[j].x && min[j].x <= max[i].x && min[i].y <= max[j].y && min[j].y <= max[i].y)
						now.Add(new KeyValuePair<BoxCollider2D, BoxCollider2D>(boxes[i], boxes[j]));
			KeyValuePair<BoxCollider2D, BoxCollider2D>[] before = contacts.ToArray();
			contacts.Clear();
			contacts.AddRange(now);
			foreach (KeyValuePair<BoxCollider2D, BoxCollider2D> pair in now)
				Send(pair, Array.IndexOf(before, pair) >= 0 ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (KeyValuePair<BoxCollider2D, BoxCollider2D> pair in before)
				if (!now.Contains(pair) && !Object.IsNull(pair.Key) && !Object.IsNull(pair.Value)) Send(pair, "OnTriggerExit2D");
		}

		static void Send(KeyValuePair<BoxCollider2D, BoxCollider2D> pair, string message)
		{
			if (!Object.IsNull(pair.Key) && !Object.IsNull(pair.Value)) PlayerLoop.SendMessageTo(pair.Key.gameObject, message, pair.Value);
			if (!Object.IsNull(pair.Key) && !Object.IsNull(pair.Value)) PlayerLoop.SendMessageTo(pair.Value.gameObject, message, pair.Key);
		}

		static List<BoxCollider2D> Boxes(int layerMask)
		{
			List<BoxCollider2D> boxes = new List<BoxCollider2D>();
			foreach (Object found in Object.FindObjectsOfType(typeof(BoxCollider2D)))
			{
				BoxCollider2D box = (BoxCollider2D)found;
				if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0) boxes.Add(box);
			}
			return boxes;
		}
	}

	static class PhysicsBox
	{
		public static void Extent(Transform transform, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 middle = transform.position + Vector3.Scale(scale, center);
			Vector3 half = Vector3.Scale(scale, size) * 0.5f;
			half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
			min = middle - half;
			max = middle + half;
		}

		/// <summary>Slab test of a ray against the box; in 2D the z axis is left out.</summary>
		public static bool Hit(Transform transform, Vector3 center, Vector3 size, Vector3 origin, Vector3 direction, bool useZ, out float distance)
		{
			Vector3 min, max;
			Extent(transform, center, size, out min, out max);
			float near = 0f, far = float.PositiveInfinity;
			distance = 0f;
			for (int axis = 0; axis < (useZ ? 3 : 2); axis++)
			{
				float start = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
				float step = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
				float low = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
				float high = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
				if (Math.Abs(step) < 1E-09f)
				{
					if (start < low || start > high) return false;
					continue;
				}
				float t1 = (low - start) / step, t2 = (high - start) / step;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}
}
