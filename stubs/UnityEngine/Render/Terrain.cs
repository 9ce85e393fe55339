// Stand-in for UnityEngine's Terrain and TerrainData: the terrain's settings and a real heightmap (heights 0..1, indexed [y, x]); nothing is drawn.
using System;

namespace UnityEngine {
	public class Terrain : Behaviour {
		public TerrainData terrainData { get; set; }
		public bool drawTreesAndFoliage { get; set; } = true;
		public float detailObjectDensity { get; set; } = 1f;
	}

	public sealed class TerrainData : Object {
		float[,] heights = new float[33, 33];

		public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);
		// Rounded to a power of two plus one in 33..4097, as Unity does; the heightmap starts flat again.
		public int heightmapResolution {
			get => heights.GetLength(0);
			set { int r = (1 << (int)Math.Round(Math.Log2(Math.Clamp(value, 33, 4097) - 1))) + 1; heights = new float[r, r]; }
		}

		public float[,] GetHeights(int xBase, int yBase, int width, int height) {
			var r = new float[height, width];
			for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = heights[yBase + y, xBase + x];
			return r;
		}
		public void SetHeights(int xBase, int yBase, float[,] heights) {
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++) this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}
	}
}
