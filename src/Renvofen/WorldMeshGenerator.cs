using UnityEngine;

namespace Renvofen {
	// The terrain mesh stands offsetV (TerraGen's position) from the density grid; aimed points are moved back by it.
	public static class WorldMeshGenerator {
		public static Vector3 offsetV;
	}
}
