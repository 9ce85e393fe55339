using System.Collections.Generic;
using UnityEngine;

namespace Renvofen {
	/// <summary>
	/// The world's chunks by chunk position. A world with a size limit gets its chunks at init, centred on the
	/// origin; an infinite one makes a chunk when a position in it is first asked for. With buildGround a new
	/// chunk is filled with ground blocks up to UniCraft's height map (only the top one with buildSurfaceGroundOnly).
	/// </summary>
	public class ChunkManager : MonoBehaviour {
		public static ChunkManager s;
		public bool buildGround = true;
		[System.Serializable]
		public class TerrainParams {
			public float perlinScale = 0.05f;
			public int perlinIterations = 4;
			public float altitudeCoef = 1f;
		}
		public TerrainParams tp = new TerrainParams();
		[System.NonSerialized] public Dictionary<int3, Chunk> chunks = new Dictionary<int3, Chunk>();

		void Awake() {
			s = this;
		}

		public void init() {
			int first = -(UniCraft.s.worldSizeLimit - 1) / 2;
			for (int x = first; x < first + UniCraft.s.worldSizeLimit; x++) {
				for (int z = first; z < first + UniCraft.s.worldSizeLimit; z++) {
					makeChunk(new int3(x, 0, z));
				}
			}
		}

		public Chunk getChunkContaining(Vector3 pos) {
			int3 chunkPos = new int3(Mathf.FloorToInt(Mathf.RoundToInt(pos.x) / (float)Chunk.size), 0, Mathf.FloorToInt(Mathf.RoundToInt(pos.z) / (float)Chunk.size));
			Chunk chunk;
			if (!chunks.TryGetValue(chunkPos, out chunk) && UniCraft.s.worldIsInfinite) {
				chunk = makeChunk(chunkPos);
			}
			return chunk;
		}

		Chunk makeChunk(int3 chunkPos) {
			UniCraft uc = UniCraft.s;
			Chunk chunk = new GameObject("Chunk " + chunkPos.x + "," + chunkPos.z).AddComponent<Chunk>();
			chunk.pos = chunkPos;
			chunk.tf.position = chunkPos.v() * Chunk.size;
			chunk.tf.parent = uc.worldTF;
			chunks.Add(chunkPos, chunk);
			if (buildGround) {
				for (int x = chunkPos.x * Chunk.size; x < (chunkPos.x + 1) * Chunk.size; x++) {
					for (int z = chunkPos.z * Chunk.size; z < (chunkPos.z + 1) * Chunk.size; z++) {
						int height = uc.getHeight(x, z);
						for (int y = uc.buildSurfaceGroundOnly ? height : Mathf.Min(height, 0); y <= height; y++) {
							Block b = new Block(1, BlockType.cube);
							b.isSupport = true;
							b.isSurface = y == height;
							uc.addTerrainBlock(new Vector3(x, y, z), Quaternion.identity, b, chunk);
						}
					}
				}
				chunk.redrawBlocks(false);
			}
			return chunk;
		}

		public void addBlockAt(Vector3 pos, Block b, Chunk chunk, bool redraw) {
			if (chunk) {
				chunk.blocks[pos] = b;
				if (redraw) {
					chunk.redrawBlocks(false);
				}
			}
		}

		public void removeBlockAt(Vector3 pos, bool redraw) {
			Chunk chunk = getChunkContaining(pos);
			if (chunk && chunk.blocks.Remove(pos) && redraw) {
				chunk.redrawBlocks(false);
			}
		}

		// A new chunk, outside the world's chunks, that draws these blocks where they stand.
		public Chunk buildChunkfabFromBlocks(List<Block> blocks) {
			Chunk chunkfab = new GameObject("Chunkfab").AddComponent<Chunk>();
			foreach (Block b in blocks) {
				chunkfab.blocks[b.pos] = b;
			}
			chunkfab.redrawBlocks(false);
			return chunkfab;
		}
	}
}
