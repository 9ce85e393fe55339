using UnityEngine;

namespace Renvofen {
	// On a block prefab: the kind of block it draws.
	public class BlockObj : MonoBehaviour {
		public BlockType type;
	}
}
