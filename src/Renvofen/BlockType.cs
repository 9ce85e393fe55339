namespace Renvofen {
	// A block's kind; its prefab is UniCraft.blockPrefabs[(int)type-1]. The wheel keeps its fixed prefab slot 11.
	public enum BlockType { none, air, cube, wheel = 12, driver, terraform, blueprint }
}
