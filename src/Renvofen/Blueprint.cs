using System.Collections.Generic;

namespace Renvofen {
	// A group of blocks: the player's build (UniCraft.curBlueprint), a tool ghost, or a saved structure.
	[System.Serializable]
	public class Blueprint {
		public List<Block> blocks = new List<Block>();

		public void addBlock(Block b) {
			if (!blocks.Contains(b)) { blocks.Add(b); }
		}
		public void removeBlock(Block b) {
			blocks.Remove(b);
		}
		public void clear() {
			blocks.Clear();
		}
		public override string ToString() {
			return blocks.Count + " blocks";
		}
	}
}
