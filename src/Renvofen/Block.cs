using System.Collections.Generic;
using UnityEngine;

namespace Renvofen {
	/// <summary>
	/// One cell of the block world: type, grid position, rotation (an index into RotationTypes), flags, and
	/// the blocks it rests on (supportBlocks) and that rest on it (dependants).
	/// </summary>
	[System.Serializable]
	public class Block {
		public static readonly Vector3[] directionVs = { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
		public static readonly Vector3[] flatDirectionVs = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
		public static readonly Vector3[] flatDirection9Vs = { Vector3.zero, Vector3.forward, Vector3.right, Vector3.back, Vector3.left,
			Vector3.forward + Vector3.right, Vector3.back + Vector3.right, Vector3.back + Vector3.left, Vector3.forward + Vector3.left };
		public static readonly Quaternion[] RotationTypes = { Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 90, 0), Quaternion.Euler(0, 180, 0), Quaternion.Euler(0, 270, 0) };

		public BlockType type;
		public Vector3 pos;
		public int rot;
		public int hp;
		public bool isPrefab;	//has its own GameObject (driver seat), not drawn by its chunk
		public bool isPlayerCreated;
		public bool isInvincible;
		[System.NonSerialized] public bool isInvisible;
		[System.NonSerialized] public bool isSupport;
		[System.NonSerialized] public bool isSurface;
		[System.NonSerialized] public bool isAboveSurface;
		[System.NonSerialized] public float temperature;
		[System.NonSerialized] public List<Block> supportBlocks;
		[System.NonSerialized] public List<Block> dependants;

		public Block(int _hp, BlockType _type) {
			hp = _hp;
			type = _type;
			isPrefab = _type == BlockType.driver;
		}

		// b holds this block up, and this block depends on b.
		public void addSupportBlock(Block b) {
			if (supportBlocks == null) { supportBlocks = new List<Block>(); }
			if (b.dependants == null) { b.dependants = new List<Block>(); }
			if (!supportBlocks.Contains(b)) { supportBlocks.Add(b); }
			if (!b.dependants.Contains(this)) { b.dependants.Add(this); }
		}

		public float getHorizontalDistanceTo(Block b) {
			return Vector2.Distance(new Vector2(pos.x, pos.z), new Vector2(b.pos.x, b.pos.z));
		}

		// The index of the rotation type nearest to rot.
		public static int getRotationNum(Quaternion rot) {
			int best = 0;
			for (int i = 1; i < RotationTypes.Length; i++) {
				if (Mathf.Abs(Quaternion.Dot(rot, RotationTypes[i])) > Mathf.Abs(Quaternion.Dot(rot, RotationTypes[best]))) { best = i; }
			}
			return best;
		}

		public static bool isRotatable(BlockType type) {
			return type == BlockType.cube || type == BlockType.driver;
		}
	}
}
