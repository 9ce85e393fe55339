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
		public override string ToString() => $"Center: {center}, Extents: {extents}";
	}
}
