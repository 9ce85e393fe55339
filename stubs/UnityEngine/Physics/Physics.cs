// Stand-in for UnityEngine's Physics: gravity, ray and sphere casts, and the fixed step that moves bodies, keeps them out of static ground and apart from each other, and sends trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = -1;
		static readonly Vector3 earth = new Vector3(0, -9.81f, 0);
		public static Vector3 gravity { get; set; } = earth;

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();

#pragma warning disable CA2255 // the stand-in joins the host's loop when the library loads
		[ModuleInitializer]
		internal static void Init() {
			Host.PhysicsStep += Step;
			Host.OnReset += () => { colliders.Clear(); bodies.Clear(); touching.Clear(); gravity = earth; };
			GameObject.PrimitiveCreated += (g, type) => {
				switch (type) {
					case PrimitiveType.Cube: g.AddComponent<BoxCollider>(); break;
					case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
					case PrimitiveType.Plane: g.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10); break;
					case PrimitiveType.Quad: g.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0); break;
					default: g.AddComponent<CapsuleCollider>(); break;
				}
			};
		}
#pragma warning restore CA2255

		// ---- casts: triggers are hit unless QueryTriggerInteraction.Ignore is passed

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Cast(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction != QueryTriggerInteraction.Ignore, null, false, out hitInfo);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction != QueryTriggerInteraction.Ignore, null, false, out hitInfo);

		// The nearest hit of a ray (or a sphere of radius r swept along it) on enabled colliders of active objects, wheels excepted.
		// As in Unity, a collider the cast starts in is not hit (for a wheel's ground test it is, at distance 0); nor are the colliders of body skip.
		internal static bool Cast(Vector3 origin, Vector3 direction, float r, float maxDistance, int mask, bool triggers, Rigidbody skip, bool startInside, out RaycastHit hit) {
			hit = default;
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0) return false;
			bool found = false;
			foreach (var c in colliders) {
				if (!c.enabled || c is WheelCollider || c.isTrigger && !triggers || (mask & 1 << c.go.layer) == 0 || !Engine.Live(c.go)
					|| skip is object && ReferenceEquals(c.attachedRigidbody, skip)) continue;
				var s = c.World();
				if (!Sweep(s, origin, d, r, startInside, out float t, out Vector3 n) || t > maxDistance || found && t >= hit.distance) continue;
				Vector3 p = origin + d * t - n * r;
				hit = new RaycastHit { col = c, distance = t, normal = n, point = s.ball ? p : Vector3.Min(Vector3.Max(p, s.c - s.e), s.c + s.e) };
				found = true;
			}
			return found;
		}

		// Distance along d at which a sphere of radius r from o first touches the shape (the box grown by r), and the surface normal there.
		static bool Sweep(Shape s, Vector3 o, Vector3 d, float r, bool startInside, out float t, out Vector3 n) {
			t = 0; n = -d;
			if (s.ball) {
				Vector3 m = o - s.c;
				float b = Vector3.Dot(m, d), k = m.sqrMagnitude - (s.r + r) * (s.r + r), disc = b * b - k;
				if (k <= 0) return startInside;
				if (b > 0 || disc < 0) return false;
				t = -b - Mathf.Sqrt(disc);
				n = (m + d * t).normalized;
				return true;
			}
			Vector3 lo = s.c - s.e - Vector3.one * r, hi = s.c + s.e + Vector3.one * r;
			if (o.x > lo.x && o.x < hi.x && o.y > lo.y && o.y < hi.y && o.z > lo.z && o.z < hi.z) return startInside;
			float tMax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				float oi = G(o, i), di = G(d, i), l = G(lo, i), h = G(hi, i);
				if (Math.Abs(di) < 1e-12f) { if (oi < l || oi > h) return false; continue; }
				float t1 = (l - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 >= t) { t = t1; axis = i; }
				tMax = Math.Min(tMax, t2);
				if (t > tMax) return false;
			}
			if (axis < 0) return startInside;
			n = Unit(axis, G(d, axis) > 0 ? -1 : 1);
			return true;
		}

		// ---- shapes: a world axis-aligned box (centre, half extents) or a sphere

		internal struct Shape { public Vector3 c, e; public float r; public bool ball; }

		// The box that encloses the turned and scaled local box.
		internal static Shape Box(Transform t, Vector3 center, Vector3 half) => new Shape {
			c = t.TransformPoint(center),
			e = Abs(t.TransformVector(new Vector3(half.x, 0, 0))) + Abs(t.TransformVector(new Vector3(0, half.y, 0))) + Abs(t.TransformVector(new Vector3(0, 0, half.z)))
		};
		// Scaled by the largest axis of the object's scale, as Unity does.
		internal static Shape Ball(Transform t, Vector3 center, float radius) {
			Vector3 s = Abs(t.lossyScale);
			float r = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z));
			return new Shape { c = t.TransformPoint(center), e = new Vector3(r, r, r), r = r, ball = true };
		}
		static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		static float G(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
		static Vector3 Unit(int i, float s) => new Vector3(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0);

		// Whether two shapes overlap; n points from b toward a, depth is how far a must move along n to part, point lies in both.
		static bool Overlap(Shape a, Shape b, out Vector3 n, out float depth, out Vector3 point) {
			if (b.ball && !a.ball) { bool o = Overlap(b, a, out n, out depth, out point); n = -n; return o; }
			if (a.ball && b.ball) {
				Vector3 d = a.c - b.c;
				float dist = d.magnitude;
				n = dist > 1e-5f ? d / dist : Vector3.up;
				depth = a.r + b.r - dist;
				point = a.c - n * (a.r - depth * 0.5f);
				return depth > 0;
			}
			if (a.ball) {
				Vector3 q = Vector3.Min(Vector3.Max(a.c, b.c - b.e), b.c + b.e), d = a.c - q;
				float dist = d.magnitude;
				if (dist > 1e-5f) { n = d / dist; depth = a.r - dist; point = q; return depth > 0; }
			}
			// two boxes (a sphere whose centre is in the box counts as its box): the axis of least penetration
			Vector3 dc = a.c - b.c, over = a.e + b.e - Abs(dc);
			int k = over.x < over.y ? (over.x < over.z ? 0 : 2) : (over.y < over.z ? 1 : 2);
			depth = G(over, k);
			n = Unit(k, G(dc, k) < 0 ? -1 : 1);
			point = (Vector3.Max(a.c - a.e, b.c - b.e) + Vector3.Min(a.c + a.e, b.c + b.e)) * 0.5f;
			return over.x > 0 && over.y > 0 && over.z > 0;
		}

		// ---- the fixed step

		struct Entry { public Collider c; public Rigidbody rb; public Shape s; }
		sealed class Pair { public Collider a, b; public Rigidbody ra, rb; public int ia, ib; public bool trigger; public Vector3 n, point, rel; }
		static Dictionary<(int, int), Pair> touching = new Dictionary<(int, int), Pair>(), found = new Dictionary<(int, int), Pair>();
		static readonly List<Entry> live = new List<Entry>(), still = new List<Entry>();
		static readonly string[] triggerMsg = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" },
			collisionMsg = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };

		const float bounce = 0.5f;
		static bool Dynamic(Rigidbody r) => r != null && !r.isKinematic;
		static Vector3 Vel(Rigidbody r) => r != null ? r.velocity : Vector3.zero;

		// Bodies move; then pairs of overlapping colliders where one has a Rigidbody: a trigger pair, or a solid pair with a
		// non-kinematic body, as Unity requires. Colliders of one body do not meet. Messages go to both colliders' objects and their bodies' objects.
		static void Step() {
			float dt = Time.fixedDeltaTime;
			foreach (var b in bodies) if (Engine.Live(b.go)) b.Step(dt);
			live.Clear(); still.Clear();
			foreach (var c in colliders)
				if (c.enabled && !(c is WheelCollider) && Engine.Live(c.go)) {
					var r = c.attachedRigidbody;
					(r is null ? still : live).Add(new Entry { c = c, rb = r, s = c.World() });
				}
			int movers = live.Count; // colliders with a body come first: two without one never meet
			live.AddRange(still);
			var es = live.ToArray();
			found.Clear();
			for (int i = 0; i < movers; i++)
				for (int j = i + 1; j < es.Length; j++) {
					Rigidbody ri = es[i].rb, rj = es[j].rb;
					ref Shape u = ref es[i].s, v = ref es[j].s;
					if (ReferenceEquals(ri, rj) || Math.Abs(u.c.x - v.c.x) > u.e.x + v.e.x || Math.Abs(u.c.y - v.c.y) > u.e.y + v.e.y
						|| Math.Abs(u.c.z - v.c.z) > u.e.z + v.e.z) continue;
					bool trigger = es[i].c.isTrigger || es[j].c.isTrigger;
					if (!trigger && !Dynamic(ri) && !Dynamic(rj) || !Overlap(es[i].s, es[j].s, out Vector3 n, out _, out Vector3 p)) continue;
					int x = i, y = j;
					if (es[i].c.id > es[j].c.id) { x = j; y = i; n = -n; }
					found[(es[x].c.id, es[y].c.id)] = new Pair { a = es[x].c, b = es[y].c, ra = es[x].rb, rb = es[y].rb, ia = x, ib = y,
						trigger = trigger, n = n, point = p, rel = Vel(es[y].rb) - Vel(es[x].rb) };
				}
			// A moving body is pushed out of solid static or kinematic colliders and loses its velocity into them.
			foreach (var p in found.Values) {
				if (p.trigger || Dynamic(p.ra) == Dynamic(p.rb)) continue;
				int d = Dynamic(p.ra) ? p.ia : p.ib, s = d == p.ia ? p.ib : p.ia;
				if (!Overlap(es[d].s, es[s].s, out Vector3 n, out float depth, out _)) continue;
				Rigidbody body = es[d].rb;
				Push(es, body, n * depth);
				float vn = Vector3.Dot(body.velocity, n);
				if (vn < 0) body.velocity -= n * vn;
			}
			// Two moving bodies are pushed apart, each by the other's share of their mass, and when they close in along the
			// normal they bounce off each other (their colliders' bounciness): each leaves the speed of their shared momentum there by
			// `bounce` of what it closed in by, the other way, so a ball pushed by a car leaves it.
			foreach (var p in found.Values) {
				if (p.trigger || !Dynamic(p.ra) || !Dynamic(p.rb) || !Overlap(es[p.ia].s, es[p.ib].s, out Vector3 n, out float depth, out _)) continue;
				float m = p.ra.mass + p.rb.mass, va = Vector3.Dot(p.ra.velocity, n), vb = Vector3.Dot(p.rb.velocity, n), v = (p.ra.mass * va + p.rb.mass * vb) / m;
				Push(es, p.ra, n * (depth * p.rb.mass / m));
				Push(es, p.rb, -n * (depth * p.ra.mass / m));
				if (va < vb) { p.ra.velocity += n * ((v - va) * (1 + bounce)); p.rb.velocity += n * ((v - vb) * (1 + bounce)); }
			}
			var before = touching;
			touching = found;
			found = before;
			foreach (var kv in touching) Notify(kv.Value, before.ContainsKey(kv.Key) ? 1 : 0);
			foreach (var kv in before) if (!touching.ContainsKey(kv.Key)) Notify(kv.Value, 2);
		}

		// Moves a body and its colliders' shapes.
		static void Push(Entry[] es, Rigidbody body, Vector3 push) {
			body.transform.position += push;
			for (int k = 0; k < es.Length; k++) if (ReferenceEquals(es[k].rb, body)) es[k].s.c += push;
		}

		// phase: 0 enter, 1 stay, 2 exit
		static void Notify(Pair p, int phase) {
			if (p.trigger) {
				Send(p.a, p.ra, triggerMsg[phase], p.b);
				Send(p.b, p.rb, triggerMsg[phase], p.a);
				return;
			}
			Vector3 rel = phase == 2 ? Vel(p.rb) - Vel(p.ra) : p.rel;
			Send(p.a, p.ra, collisionMsg[phase], Describe(p.b, p.rb, rel, p.n, p.point, phase));
			Send(p.b, p.rb, collisionMsg[phase], Describe(p.a, p.ra, -rel, -p.n, p.point, phase));
		}
		static Collision Describe(Collider other, Rigidbody body, Vector3 rel, Vector3 n, Vector3 point, int phase) => new Collision {
			col = other, body = body, relativeVelocity = rel,
			contacts = phase == 2 ? new ContactPoint[0] : new[] { new ContactPoint { normal = n, point = point } }
		};
		static void Send(Collider c, Rigidbody r, string message, object arg) {
			c.go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (r is object && !ReferenceEquals(r.go, c.go)) r.go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
