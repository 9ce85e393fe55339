// Stand-in for UnityEngine's Bounds: an axis-aligned box from its centre and size.
using System;

namespace UnityEngine {
	[Serializable]
	public struct Bounds {
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 extents { get => size * 0.5f; set => size = value * 2; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Contains(Vector3 p) {
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds o) {
			Vector3 a = min, b = max, c = o.min, d = o.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}
		public void Encapsulate(Vector3 p) {
			Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p);
			center = (lo + hi) * 0.5f; size = hi - lo;
		}

		// Slab test: distance along the ray to the box (0 when the ray starts inside).
		public bool IntersectRay(Ray ray, out float distance) {
			double tMin = 0, tMax = double.PositiveInfinity;
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Math.Abs(di) < 1e-12f) { if (oi < l || oi > h) { distance = 0; return false; } continue; }
				double t1 = (l - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2) (t1, t2) = (t2, t1);
				tMin = Math.Max(tMin, t1); tMax = Math.Min(tMax, t2);
				if (tMin > tMax) { distance = 0; return false; }
			}
			distance = (float)tMin;
			return true;
		}
		public override string ToString() => $"Center: {center}, Extents: {extents}";
	}
}
