// Stand-in for Unity's Physics, RaycastHit, Collision and ContactPoint (UnityEngine): not a simulation. Each physics step
// moves the non-kinematic bodies (Rigidbody.Step) and sends OnTrigger*/OnCollision* Enter, Stay and Exit while the world
// bounds of two enabled colliders (at least one on a Rigidbody) start, keep or stop overlapping. Raycasts test collider
// bounds, closest first, with layer masks, and pass through triggers (the game blocks input by making colliders
// triggers). gravity is only stored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);	// all but "Ignore Raycast"
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		// Touching pairs of the last step, keyed by the colliders' instance ids (lower id first).
		static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

		class Pair { public Collider a, b; public bool trigger; }

		class Shape
		{
			public Collider col;
			public Rigidbody body;
			public Vector3 min, max;
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			Engine.PhysicsStep += Step;
			Engine.WorldReset += () => { touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); };
		}

		// The world-space box around a local box (centre, size) of a transform.
		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = lo * -1f;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = t.TransformPoint(new Vector3(center.x + size.x * ((i & 1) - 0.5f), center.y + size.y * (((i >> 1) & 1) - 0.5f), center.z + size.z * (((i >> 2) & 1) - 0.5f)));
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		static List<Shape> Shapes()
		{
			var list = new List<Shape>();
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled) continue;
				Bounds b = c.bounds;
				list.Add(new Shape { col = c, body = c.attachedRigidbody, min = b.min, max = b.max });
			}
			return list;
		}

		static void Step(float dt)
		{
			foreach (Rigidbody rb in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody)))
				if (!rb.isKinematic) rb.Step(dt, rb.GetComponent<Joint>());

			List<Shape> shapes = Shapes();
			var live = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
			foreach (Shape s in shapes) live.Add(s.col);
			var now = new Dictionary<long, Pair>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape a = shapes[i], b = shapes[j];
					if (a.body == null && b.body == null || (object)a.body == b.body) continue;
					if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
					bool trigger = a.col.isTrigger || b.col.isTrigger;
					// Unity reports a collision only when a body is moved by the physics (not kinematic).
					if (!trigger && !(a.body != null && !a.body.isKinematic || b.body != null && !b.body.isKinematic)) continue;
					long ia = a.col.GetInstanceID(), ib = b.col.GetInstanceID();
					long key = Math.Min(ia, ib) << 32 | Math.Max(ia, ib);
					var p = new Pair { a = a.col, b = b.col, trigger = trigger };
					now[key] = p;
					Send(p, touching.ContainsKey(key) ? "Stay" : "Enter");
				}
			foreach (var kv in touching)
				if (!now.ContainsKey(kv.Key) && live.Contains(kv.Value.a) && live.Contains(kv.Value.b)) Send(kv.Value, "Exit");
			touching = now;
		}

		// Whether the collider's box touches a solid collider without a body (the ground).
		internal static bool OnGround(Collider c)
		{
			foreach (Shape s in Shapes())
				if (s.body == null && !s.col.isTrigger && s.col.bounds.Intersects(c.bounds)) return true;
			return false;
		}

		static void Send(Pair p, string phase)
		{
			Send(p.a, p.b, p.trigger, phase);
			Send(p.b, p.a, p.trigger, phase);
		}

		// Tells the collider's object, and its body's object when that is another one, about the other collider.
		static void Send(Collider self, Collider other, bool trigger, string phase)
		{
			object arg = other;
			if (!trigger)
			{
				Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
				Vector3 v = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
				Bounds sb = self.bounds, ob = other.bounds;
				Vector3 lo = new Vector3(Math.Max(sb.min.x, ob.min.x), Math.Max(sb.min.y, ob.min.y), Math.Max(sb.min.z, ob.min.z));
				Vector3 hi = new Vector3(Math.Min(sb.max.x, ob.max.x), Math.Min(sb.max.y, ob.max.y), Math.Min(sb.max.z, ob.max.z));
				// one contact, in the middle of the boxes' overlap
				arg = new Collision { collider = other, relativeVelocity = v, contacts = new[] { new ContactPoint { point = (lo + hi) * 0.5f } } };
			}
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && (object)body.gameObject != go) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, distance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Cast(ray.origin, ray.direction, distance, layerMask, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, distance, layerMask, out hitInfo);
		}

		// Slab test against each box; a box that holds the ray's origin is not hit (as Unity's colliders are not from inside).
		static bool Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-9f) return false;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x / len, direction.y / len, direction.z / len };
			float best = distance;
			bool found = false;
			foreach (Shape s in Shapes())
			{
				if (s.col.isTrigger || (layerMask & (1 << s.col.gameObject.layer)) == 0) continue;
				float[] lo = { s.min.x, s.min.y, s.min.z }, hi = { s.max.x, s.max.y, s.max.z };
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++)
				{
					if (Math.Abs(d[k]) < 1e-9f) { miss = o[k] < lo[k] || o[k] > hi[k]; continue; }
					float t1 = (lo[k] - o[k]) / d[k], t2 = (hi[k] - o[k]) / d[k];
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > enter) { enter = t1; axis = k; }
					exit = Math.Min(exit, t2);
					miss = enter > exit;
				}
				if (miss || axis < 0 || enter < 0f || enter > best) continue;
				best = enter;
				found = true;
				float[] n = new float[3];
				n[axis] = -Math.Sign(d[axis]);
				hit = new RaycastHit
				{
					collider = s.col, distance = enter, normal = new Vector3(n[0], n[1], n[2]),
					point = new Vector3(o[0] + d[0] * enter, o[1] + d[1] * enter, o[2] + d[2] * enter)
				};
			}
			return found;
		}
	}
}
