using UnityEngine;

namespace Renvofen {
	/// <summary>
	/// Saved blueprints: each is JSON in PlayerPrefs under "blueprint"+ID, its block positions relative to a
	/// root block; "blueprintCount" is the next ID. Each saved blueprint is a tool in the player's inventory.
	/// </summary>
	public class BlueprintManager {
		UniCraft uc;

		public BlueprintManager(UniCraft _uc) {
			uc = _uc;
		}

		// rootBlock null: the blueprint's first block is the root.
		public void saveNewBlueprint(Blueprint blueprint, Block rootBlock) {
			if (blueprint.blocks.Count == 0) {
				return;
			}
			Vector3 rootPos = rootBlock != null ? rootBlock.pos : blueprint.blocks[0].pos;
			Blueprint saved = JsonUtility.FromJson<Blueprint>(JsonUtility.ToJson(blueprint));
			foreach (Block b in saved.blocks) {
				b.pos -= rootPos;
			}
			int id = PlayerPrefs.GetInt("blueprintCount");
			PlayerPrefs.SetString("blueprint" + id, JsonUtility.ToJson(saved));
			PlayerPrefs.SetInt("blueprintCount", id + 1);
			uc.blueprintIsChangedFromOriginal = false;
			Debug.Log("Saved blueprint " + id + ": " + saved);
		}

		public void loadBlueprints() {
			for (int id = 0; id < PlayerPrefs.GetInt("blueprintCount"); id++) {
				uc.uniPlayer.addToInventory(new UniTool(BlockType.blueprint, id));
			}
		}

		// Adds the blueprint's blocks with its root at pos: into the world, or (not physical) into the tool ghost.
		public void makeBlueprint(int id, Vector3 pos, UniCraft uc, bool isPhysical) {
			Blueprint blueprint = JsonUtility.FromJson<Blueprint>(PlayerPrefs.GetString("blueprint" + id));
			foreach (Block b in blueprint.blocks) {
				Block newBlock = b;
				uc.addBlock(pos + b.pos, Block.RotationTypes[b.rot], ref newBlock, isPhysical, isPhysical);
			}
			if (isPhysical) {
				uc.blueprintIsChangedFromOriginal = false;
			}
		}

		public void eraseAllBlueprints() {
			for (int id = 0; id < PlayerPrefs.GetInt("blueprintCount"); id++) {
				PlayerPrefs.DeleteKey("blueprint" + id);
			}
			PlayerPrefs.SetInt("blueprintCount", 0);
			uc.uniPlayer.updateInventory();
		}
	}
}
