/*
 * Checks the geometry helpers in two ways: through the demo scene's summary text and its terrain
 * meshes, and by calling the Bezier, TilePos and SortByProximity code directly on small inputs
 * built in the test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
	public class GeometryTests : DemoTest {
		[Fact]
		public void DemoShowsCurvesMeshesTilesOrderAndClusters() {
			Demo();
			Assert.Contains(UIHost.Texts(), t => t.StartsWith("bezier (1, 1, 0) d (2, 0, 0) cubic (1.5, 1, 0) d (3, 0, 0)\nmesh size (200, 50, 100) planet r 127.3..152.3" +
				"\ntile (2.00, 4.00) == (2, 4) True sizer order 2,3,1 clusters 2,2,1\n"));
			// At Unity's default heightmap resolution the meshes need 32-bit indices.
			Terrain terrain = Get<Terrain>("Terrain");
			// A 513 × 513 heightmap gives 263,169 vertices, far more than the 65,535 that a 16-bit
			// index buffer can address.
			terrain.terrainData.heightmapResolution = 513;
			Assert.All(new[] { new Mesher().createMeshFromTerrain(terrain), new Mesher().createPlanetFromTerrain(terrain, Vector3.up, Vector3.right, Vector3.forward) },
				g => Assert.Equal(513 * 513, g.GetComponent<MeshFilter>().sharedMesh.vertices.Length));
		}

		[Fact]
		public void BezierClampsPointsButNotTheQuadraticSlope() {
			Vector3 a = Vector3.zero, b = new Vector3(1, 2, 0), c = new Vector3(2, 0, 0), d = new Vector3(3, 2, 0);
			// Points clamp t to 0..1, so t = -1 returns the start a and t = 2 on the cubic returns
			// the end d.
			Assert.Equal(a, Bezier.GetPoint(a, b, c, -1));
			Assert.Equal(d, Bezier.GetPoint(a, b, c, d, 2));
			// The quadratic slope at t = 2 is not clamped: 2(1−t)(b−a) + 2t(c−b) = −2·(1,2,0) +
			// 4·(1,−2,0) = (2,−12,0). The cubic slope at 2 equals its slope at 1.
			Assert.Equal(new Vector3(2, -12, 0), Bezier.GetFirstDerivative(a, b, c, 2));
			Assert.Equal(Bezier.GetFirstDerivative(a, b, c, d, 1), Bezier.GetFirstDerivative(a, b, c, d, 2));
		}

		[Fact]
		public void TilePosRoundsHalvesToEvenAndComparesByValue() {
			// 2.5 rounds to 2 and −3.5 rounds to −4, each to its even neighbour.
			TilePos t = new TilePos(new Vector3(2.5f, 0, -3.5f));
			Assert.True(t == new TilePos(2, -4) && t.Equals((object)new TilePos(2, -4)) && t.GetHashCode() == new TilePos(2, -4).GetHashCode());
			// (-4, 2) swaps the coordinates, so order matters, and any comparison with null is
			// false.
			Assert.False(t.Equals((TilePos)null) || t == null || t.Equals(new TilePos(-4, 2)));
		}

		[Fact]
		public void SortWithoutParentsReordersChildrenByCluster() {
			Transform root = new GameObject("root").transform;
			foreach (float x in new[] { 0f, 20f, 1f }) {
				GameObject g = new GameObject("at" + x);
				g.transform.position = new Vector3(x, 0, 0);
				g.transform.SetParent(root);
			}
			// Passing false makes Sort return null and reorder the root's children in place, so
			// at20 (added second) moves after at1.
			Assert.Null(SortByProximity.Sort(root, false, 3));
			Assert.Equal(new[] { "at0", "at1", "at20" }, root.GetAllChildren().Select(g => g.name));
		}
	}
}
