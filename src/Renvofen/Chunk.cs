using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvofen {
	/// <summary>
	/// A column of the world, size cells square from its corner at pos*size, drawing its blocks as
	/// GameObjects from UniCraft's block prefabs. A chunkfab (car body, blueprint, tool ghost) is a chunk too.
	/// </summary>
	public class Chunk : MonoBehaviour {
		public static int size = 16;
		[System.NonSerialized] public int3 pos;
		[System.NonSerialized] public Transform tf;
		[System.NonSerialized] public Dictionary<Vector3, Block> blocks = new Dictionary<Vector3, Block>();
		Dictionary<Block, GameObject> blockObjs = new Dictionary<Block, GameObject>();

		void Awake() {
			tf = transform;
		}

		// Removes the objects of blocks that left and draws those that came (one a frame when async).
		// Air, invisible blocks and prefab blocks (which have their own object) are not drawn.
		public void redrawBlocks(bool async) {
			IEnumerator e = drawBlocks(async);
			if (async) {
				StartCoroutine(e);
			} else {
				while (e.MoveNext()) {}
			}
		}
		IEnumerator drawBlocks(bool async) {
			foreach (Block b in new List<Block>(blockObjs.Keys)) {
				Block cur;
				if (!blocks.TryGetValue(b.pos, out cur) || cur != b) {
					Destroy(blockObjs[b]);
					blockObjs.Remove(b);
				}
			}
			foreach (Block b in new List<Block>(blocks.Values)) {
				if (b.type == BlockType.air || b.isInvisible || b.isPrefab || blockObjs.ContainsKey(b)) {
					continue;
				}
				blockObjs[b] = Instantiate(UniCraft.s.blockPrefabs[(int)b.type - 1], b.pos, Block.RotationTypes[b.rot], tf);
				if (async) {
					yield return null;
				}
			}
		}
	}
}
