// Stand-in for the Unity engine: 2D colliders, rigidbodies and the contacts between them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider2D : Behaviour {
		public bool isTrigger;

		internal virtual Vector2 WorldCenter(Vector2 offset) {
			Vector3 s = transform.lossyScale;
			// The offset is scaled but not rotated by the transform, unlike Unity, which also
			// applies the object's rotation to a collider's offset.
			return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
		}

		// 2D bounds: no depth limit.
		public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3(0, 0, float.PositiveInfinity)); } }

		internal Rigidbody2D attachedBody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
					if (body != null) { return body; }
				}
				return null;
			}
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;

		internal float worldRadius {
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
		}

		public override Bounds bounds {
			get { float d = worldRadius * 2; return new Bounds(WorldCenter(Vector2.zero), new Vector3(d, d, float.PositiveInfinity)); }
		}
	}

	// Taken axis-aligned.
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		public Vector2 center;

		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(WorldCenter(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), float.PositiveInfinity));
			}
		}
	}

	/// <summary>
	/// Rigidbody2D is empty in this stub, with no velocity, mass or gravity, so nothing moves
	/// unless a script moves it; a real Unity Rigidbody2D is simulated and moved by the physics
	/// engine. It only decides which colliders belong to one body, and whether a pair is checked at
	/// all.
	/// </summary>
	public class Rigidbody2D : Component { }

	public class Collision2D {
		internal Collision2D(Collider2D other) { collider = other; }

		public Collider2D collider { get; }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	static class Physics {
		static HashSet<(Collider2D, Collider2D)> _Contacts = new HashSet<(Collider2D, Collider2D)>();

		public static void Clear() { _Contacts.Clear(); }

		// Enter, Stay while it lasts, Exit when it ends; a disabled or destroyed collider leaves without an Exit.
		public static void Step() {
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (GameObject go in PlayerLoop.objects.ToArray()) {
				if (!go.activeInHierarchy) { continue; }
				foreach (Component c in go.components) {
					if (c is Collider2D col && col.enabled && !col.isDestroyed) { colliders.Add(col); }
				}
			}
			List<Rigidbody2D> bodies = colliders.ConvertAll(c => c.attachedBody);
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			List<((Collider2D, Collider2D) pair, bool entered)> events = new List<((Collider2D, Collider2D), bool)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					if ((bodies[i] == null && bodies[j] == null) || (object)bodies[i] == bodies[j]) { continue; }
					if (!Overlap(colliders[i], colliders[j])) { continue; }
					(Collider2D, Collider2D) pair = colliders[i].id < colliders[j].id ? (colliders[i], colliders[j]) : (colliders[j], colliders[i]);
					now.Add(pair);
					events.Add((pair, !_Contacts.Contains(pair)));
				}
			}
			List<(Collider2D, Collider2D)> ended = new List<(Collider2D, Collider2D)>();
			foreach ((Collider2D a, Collider2D b) pair in _Contacts) {
				if (!now.Contains(pair) && Alive(pair.a) && Alive(pair.b)) { ended.Add(pair); }
			}
			_Contacts = now;
			foreach (((Collider2D a, Collider2D b) pair, bool entered) e in events) {
				bool trigger = e.pair.a.isTrigger || e.pair.b.isTrigger;
				if (trigger) {
					Tell(e.pair.a, e.pair.b, e.entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", true);
				} else if (e.entered) {
					Tell(e.pair.a, e.pair.b, "OnCollisionEnter2D", false);
				}
			}
			foreach ((Collider2D a, Collider2D b) pair in ended) {
				bool trigger = pair.a.isTrigger || pair.b.isTrigger;
				Tell(pair.a, pair.b, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger);
			}
		}

		static bool Alive(Collider2D c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		static void Tell(Collider2D a, Collider2D b, string message, bool trigger) {
			a.gameObject.SendMessage(message, trigger ? (object)b : new Collision2D(b));
			b.gameObject.SendMessage(message, trigger ? (object)a : new Collision2D(a));
		}

		static bool Overlap(Collider2D a, Collider2D b) {
			if (a is CircleCollider2D ca && b is CircleCollider2D cb) {
				float r = ca.worldRadius + cb.worldRadius;
				return ((Vector2)ca.bounds.center - (Vector2)cb.bounds.center).magnitude <= r;
			}
			if (a is CircleCollider2D c1) { return CircleBox(c1, b.bounds); }
			if (b is CircleCollider2D c2) { return CircleBox(c2, a.bounds); }
			Bounds ba = a.bounds, bb = b.bounds;
			return Math.Abs(ba.center.x - bb.center.x) <= (ba.size.x + bb.size.x) / 2 && Math.Abs(ba.center.y - bb.center.y) <= (ba.size.y + bb.size.y) / 2;
		}

		static bool CircleBox(CircleCollider2D circle, Bounds box) {
			Vector2 c = circle.bounds.center;
			Vector3 e = box.extents;
			float nx = Mathf.Clamp(c.x, box.center.x - e.x, box.center.x + e.x);
			float ny = Mathf.Clamp(c.y, box.center.y - e.y, box.center.y + e.y);
			return (c - new Vector2(nx, ny)).magnitude <= circle.worldRadius;
		}
	}
}
