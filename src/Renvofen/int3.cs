using UnityEngine;

namespace Renvofen {
	// A grid cell: a world point rounds to the cell whose centre is nearest.
	[System.Serializable]
	public struct int3 {
		public int x, y, z;
		public int3(int _x, int _y, int _z) {
			x = _x; y = _y; z = _z;
		}
		public int3(Vector3 v) : this(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z)) {}
		public Vector3 v() {
			return new Vector3(x, y, z);
		}
	}
}
