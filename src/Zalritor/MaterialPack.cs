using UnityEngine;

namespace Zalritor {
	// The materials of the avatar parts, found by name.
	public class MaterialPack : MonoBehaviour {
		public Material[] materials;
	}
}
