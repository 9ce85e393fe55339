using System.Collections.Generic;
using UnityEngine;

namespace Renvofen {
	/// <summary>
	/// A block's state changes: heated to meltingPoint it melts out of the world; without support it falls,
	/// leaving the grid as a loose physical copy, and the blocks that rested only on it fall with it.
	/// </summary>
	public class BlockStateManager : MonoBehaviour {
		public float meltingPoint = 1000f;
		UniCraft uc;
		HashSet<Block> fallenBlocks = new HashSet<Block>();

		void Awake() {
			uc = GetComponent<UniCraft>();
		}

		public void fall(Block b) {
			if (!fallenBlocks.Add(b)) {
				return;	//already falling: its removal is what asked again
			}
			print("Block falls: " + b.pos);
			uc.removeBlock(b, true, true, false);
			if (b.isInvisible) {
				return;	//drawn by its own object
			}
			GameObject obj = Instantiate(uc.blockPrefabs[(int)b.type - 1], b.pos, Block.RotationTypes[b.rot], uc.worldTF);
			Rigidbody rb = obj.GetComponent<Rigidbody>() ? obj.GetComponent<Rigidbody>() : obj.AddComponent<Rigidbody>();
			rb.isKinematic = false;
		}

		public void addTemperature(Block b, float degrees) {
			b.temperature += degrees;
			if (b.temperature >= meltingPoint && !b.isInvincible) {
				print("Block melts: " + b.pos);
				uc.removeBlock(b, true, true, false);
			}
		}
	}
}
