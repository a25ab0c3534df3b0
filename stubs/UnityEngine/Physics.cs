// Stand-in for Unity's physics: rigidbodies, colliders as world boxes/spheres, raycasts, trigger and collision enter.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float drag;
		[NonSerialized] internal bool hasMove;
		[NonSerialized] internal Vector3 movePos;

		// Applied at the next physics step.
		public void MovePosition(Vector3 position) {
			hasMove = true;
			movePos = position;
		}

		public void AddTorque(Vector3 torque) {
			if (isKinematic) return;
			// Torque acts directly as angular acceleration here, with no mass or inertia tensor;
			// Unity's default force mode divides it by the body's inertia.
			angularVelocity += torque * Time.fixedDeltaTime;
			// Unity's default limit on the spin.
			if (angularVelocity.magnitude > 7) angularVelocity = angularVelocity.normalized * 7;
		}

		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			return Physics.Sweep(this, direction, out hitInfo, maxDistance);
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parentTr) {
					Rigidbody rb = t.go.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// The world shape: an axis-aligned box around the rotated box, or a sphere.
		internal virtual Shape GetShape() {
			return Shape.Box(transform.position, Vector3.Scale(Abs(transform.lossyScale), new Vector3(0.5f, 0.5f, 0.5f)));
		}

		internal static Vector3 Abs(Vector3 v) {
			return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		}

		internal Shape BoxShape(Vector3 center, Vector3 size) {
			Vector3 e = Vector3.Scale(Abs(transform.lossyScale), size) * 0.5f;
			Quaternion q = transform.rotation;
			Vector3 r = Abs(q * Vector3.right), u = Abs(q * Vector3.up), f = Abs(q * Vector3.forward);
			Vector3 ext = new Vector3(r.x * e.x + u.x * e.y + f.x * e.z, r.y * e.x + u.y * e.y + f.y * e.z, r.z * e.x + u.z * e.y + f.z * e.z);
			return Shape.Box(transform.TransformPoint(center), ext);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Shape GetShape() {
			return BoxShape(center, size);
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape GetShape() {
			Vector3 s = Abs(transform.lossyScale);
			return Shape.Sphere(transform.TransformPoint(center), radius * Math.Max(s.x, Math.Max(s.y, s.z)));
		}
	}

	public class CharacterController : Collider {
		// Moves one axis at a time and stops short of solid colliders, so it slides along walls.
		public void Move(Vector3 motion) {
			// Unlike Unity's controller, there is no step offset or slope limit and nothing is
			// returned about what was hit; an obstacle just shortens the move on that axis.
			Collider[] mine = new Collider[] { this };
			for (int axis = 0; axis < 3; axis++) {
				float d = axis == 0 ? motion.x : (axis == 1 ? motion.y : motion.z);
				if (d == 0) continue;
				Vector3 dir = (axis == 0 ? Vector3.right : (axis == 1 ? Vector3.up : Vector3.forward)) * Math.Sign(d);
				float move = Math.Abs(d);
				RaycastHit hit;
				if (Physics.Sweep(mine, c => c.go == go, false, dir, out hit, move)) {
					move = Math.Max(0, hit.distance - 0.001f);
				}
				transform.position += dir * move;
			}
		}

		// Unity's default capsule: radius 0.5, height 2, centred on the object.
		internal override Shape GetShape() {
			// A 1 by 2 by 1 box around that capsule, so its corners touch things that Unity's
			// rounded capsule would pass.
			return BoxShape(Vector3.zero, new Vector3(1, 2, 1));
		}
	}

	internal struct Shape {
		public bool sphere;
		public Vector3 center, ext;
		public float radius;

		public static Shape Box(Vector3 center, Vector3 ext) {
			Shape s = new Shape();
			s.center = center;
			s.ext = ext;
			return s;
		}

		public static Shape Sphere(Vector3 center, float radius) {
			Shape s = new Shape();
			s.sphere = true;
			s.center = center;
			s.radius = radius;
			s.ext = new Vector3(radius, radius, radius);
			return s;
		}

		public bool Overlaps(Shape o) {
			if (sphere && o.sphere) return (center - o.center).sqrMagnitude < (radius + o.radius) * (radius + o.radius);
			if (!sphere && !o.sphere) {
				return Math.Abs(center.x - o.center.x) < ext.x + o.ext.x && Math.Abs(center.y - o.center.y) < ext.y + o.ext.y
					&& Math.Abs(center.z - o.center.z) < ext.z + o.ext.z;
			}
			Shape box = sphere ? o : this, ball = sphere ? this : o;
			Vector3 c = ball.center, min = box.center - box.ext, max = box.center + box.ext;
			Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
			return (p - c).sqrMagnitude < ball.radius * ball.radius;
		}

		// Distance along dir (unit) at which a ray enters the shape grown by grow; -1 when it misses or starts inside.
		public float Cast(Vector3 origin, Vector3 dir, Vector3 grow, float growRadius) {
			if (sphere) {
				float r = radius + growRadius;
				Vector3 m = origin - center;
				float b = Vector3.Dot(m, dir), c = m.sqrMagnitude - r * r;
				if (c <= 0) return -1;
				float disc = b * b - c;
				if (b > 0 || disc < 0) return -1;
				return -b - (float)Math.Sqrt(disc);
			}
			Vector3 e = ext + grow;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float o = i == 0 ? origin.x - center.x : (i == 1 ? origin.y - center.y : origin.z - center.z);
				float d = i == 0 ? dir.x : (i == 1 ? dir.y : dir.z);
				float h = i == 0 ? e.x : (i == 1 ? e.y : e.z);
				if (Math.Abs(d) < 1e-9f) {
					if (o <= -h || o >= h) return -1;
					continue;
				}
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				if (t1 > t2) {
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
			}
			if (tmin > tmax || tmin < 0) return -1;
			return tmin;
		}
	}

	public struct RaycastHit {
		/// <summary>
		/// Only the distance is filled in; Unity's hit also gives the point, the normal and the
		/// collider.
		/// </summary>
		public float distance;
	}

	public class Collision {
		public Collider collider;

		public GameObject gameObject {
			get { return collider.gameObject; }
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<long> touching = new HashSet<long>();

		internal static void Reset() {
			touching.Clear();
		}

		static bool Usable(Collider c) {
			return !c.destroyed && c.enabled && c.go.activeInHierarchy;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 dir = Vector3.Normalize(direction);
			bool hit = false;
			foreach (Collider c in colliders()) {
				if (!Usable(c) || (layerMask & (1 << c.go.layer)) == 0) continue;
				float t = c.GetShape().Cast(origin, dir, Vector3.zero, 0);
				if (t < 0 || t > maxDistance || (hit && t >= hitInfo.distance)) continue;
				hit = true;
				hitInfo.distance = t;
			}
			return hit;
		}

		static Collider[] colliders() {
			return Engine.colliders.ToArray();
		}

		// Sweeps the body's solid colliders; triggers are hit as Unity's default query does.
		internal static bool Sweep(Rigidbody rb, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			List<Collider> mine = new List<Collider>();
			foreach (Collider c in colliders()) {
				if (Usable(c) && !c.isTrigger && c.attachedRigidbody == rb) mine.Add(c);
			}
			return Sweep(mine.ToArray(), c => c.attachedRigidbody == rb, true, direction, out hitInfo, maxDistance);
		}

		// Colliders touched at the start are not hit, as in Unity.
		internal static bool Sweep(Collider[] mine, Func<Collider, bool> own, bool hitTriggers, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			Vector3 dir = Vector3.Normalize(direction);
			Collider[] all = colliders();
			bool hit = false;
			foreach (Collider m in mine) {
				Shape ms = m.GetShape();
				foreach (Collider other in all) {
					if (!Usable(other) || (other.isTrigger && !hitTriggers) || own(other)) continue;
					Shape os = other.GetShape();
					float t;
					if (ms.sphere && os.sphere) t = os.Cast(ms.center, dir, Vector3.zero, ms.radius);
					else t = Shape.Box(os.center, os.ext).Cast(ms.center, dir, ms.ext, 0);
					if (t < 0 || t > maxDistance || (hit && t >= hitInfo.distance)) continue;
					hit = true;
					hitInfo.distance = t;
				}
			}
			return hit;
		}

		// After FixedUpdate: moves the bodies, then sends the enter messages of pairs that began to overlap.
		internal static void Step() {
			float dt = Time.fixedDeltaTime;
			// Bodies are only moved, never pushed apart: unlike Unity's solver, nothing stops one
			// collider from passing into another.
			foreach (Rigidbody rb in Engine.rigidbodies.ToArray()) {
				if (rb.destroyed || !rb.go.activeInHierarchy) continue;
				if (rb.hasMove) {
					rb.hasMove = false;
					rb.transform.position = rb.movePos;
				} else if (!rb.isKinematic) {
					if (rb.useGravity) rb.velocity += gravity * dt;
					if (rb.drag > 0) rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
					rb.transform.position += rb.velocity * dt;
				}
				if (!rb.isKinematic && !rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0) {
					float w = rb.angularVelocity.magnitude;
					rb.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
					// Unity's default angular drag, 0.05.
					rb.angularVelocity *= Math.Max(0, 1 - 0.05f * dt);
				}
			}
			List<Collider> live = new List<Collider>();
			List<Shape> shapes = new List<Shape>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Collider c in colliders()) {
				if (!Usable(c)) continue;
				live.Add(c);
				shapes.Add(c.GetShape());
				bodies.Add(c.attachedRigidbody);
			}
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> began = new List<Collider[]>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					Rigidbody a = bodies[i], b = bodies[j];
					bool movingA = a != null || live[i] is CharacterController, movingB = b != null || live[j] is CharacterController;
					if (!movingA && !movingB) continue;
					if (a != null && a == b) continue;
					if (!shapes[i].Overlaps(shapes[j])) continue;
					int x = live[i].instanceID, y = live[j].instanceID;
					long key = x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
					now.Add(key);
					if (!touching.Contains(key)) began.Add(new Collider[] { live[i], live[j] });
				}
			}
			// Only enter messages are produced; Unity also sends the Stay and Exit messages for
			// triggers and collisions.
			touching = now;
			foreach (Collider[] pair in began) {
				// Every non-trigger pair gets OnCollisionEnter, including kinematic against static
				// or a controller against a wall; Unity sends it only when a non-kinematic
				// rigidbody takes part, and reports controller hits through
				// OnControllerColliderHit.
				bool trigger = pair[0].isTrigger || pair[1].isTrigger;
				Notify(pair[0], pair[1], trigger);
				Notify(pair[1], pair[0], trigger);
			}
		}

		static void Notify(Collider self, Collider other, bool trigger) {
			object arg = other;
			if (!trigger) {
				Collision col = new Collision();
				col.collider = other;
				arg = col;
			}
			string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
			GameObject g = self.go;
			if (!self.destroyed && g.activeInHierarchy) Engine.SendToObject(g, message, arg);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.go != g && body.go.activeInHierarchy) Engine.SendToObject(body.go, message, arg);
		}
	}
}
