using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Renvofen {
	/// <summary>
	/// The terrain as a density field on the block grid, kept in UniCraft.marchingDensities: above zero is
	/// ground, below is air. A point never set has the density of UniCraft's height map: zero on the top face
	/// of the ground block. The sculpt tools change every grid point within their radius, most at the centre.
	/// Where an edit changed the density, the ground is kept: per column a "Renvofen"-tagged collider on the build layer, up
	/// to where the density crosses zero (nothing is drawn).
	/// </summary>
	public class TerraGen : MonoBehaviour {
		public static TerraGen s;
		public int chunkHeight = 32;
		Dictionary<Vector2, BoxCollider> ground = new Dictionary<Vector2, BoxCollider>();

		void Awake() {
			s = this;
			WorldMeshGenerator.offsetV = transform.position;
		}

		float densityAt(Vector3 p) {
			float d = UniCraft.s.getMarchingDensityAt(p);
			return d == -999999 ? UniCraft.s.getHeight(p) + 0.5f - p.y : d;
		}
		List<Vector3> pointsWithin(Vector3 pos, float radius) {
			List<Vector3> points = new List<Vector3>();
			int r = Mathf.CeilToInt(radius);
			Vector3 c = new int3(pos).v();
			for (int x = -r; x <= r; x++) {
				for (int y = -r; y <= r; y++) {
					for (int z = -r; z <= r; z++) {
						Vector3 p = c + new Vector3(x, y, z);
						if (Vector3.Distance(p, pos) < radius) {
							points.Add(p);
						}
					}
				}
			}
			return points;
		}

		// The columns of these points get their ground again: a box from -chunkHeight up to the highest point where the
		// density crosses from air to ground (between two grid points, where the line of their densities does); none in air.
		void rebuild(List<Vector3> points) {
			foreach (Vector2 c in points.Select(p => new Vector2(p.x, p.z)).Distinct()) {
				BoxCollider box;
				if (!ground.TryGetValue(c, out box)) {
					box = new GameObject("Renvofen " + c.x + "," + c.y).AddComponent<BoxCollider>();
					box.tag = "Renvofen";
					box.gameObject.layer = LayerMask.NameToLayer(Zalritor.GameData.s.settings.uniShapeLayer);
					box.transform.parent = transform;
					box.transform.localPosition = new Vector3(c.x, 0, c.y);
					ground.Add(c, box);
				}
				float top = float.NaN, above = densityAt(new Vector3(c.x, chunkHeight, c.y));
				for (int y = chunkHeight - 1; y >= -chunkHeight; y--) {
					float d = densityAt(new Vector3(c.x, y, c.y));
					if (d > 0) {
						top = y + d / (d - above);
						break;
					}
					above = d;
				}
				box.enabled = !float.IsNaN(top);
				box.center = new Vector3(0, (top - chunkHeight) / 2, 0);
				box.size = new Vector3(1, top + chunkHeight, 1);
			}
		}

		public void modDensityAt(Vector3 pos, int density) {
			UniCraft.s.addMarchingDensity(new int3(pos).v(), density);
			rebuild(new List<Vector3> { new int3(pos).v() });
		}
		public void addDensity(Vector3 pos, float radius, float strength) {
			foreach (Vector3 p in pointsWithin(pos, radius)) {
				UniCraft.s.addMarchingDensity(p, densityAt(p) + strength * (1 - Vector3.Distance(p, pos) / radius));
			}
			rebuild(pointsWithin(pos, radius));
		}
		public void subtractDensity(Vector3 pos, float radius, float strength) {
			addDensity(pos, radius, -strength);
		}
		// A bowl of air, depth deep at its centre.
		public void digCrater(Vector3 pos, float radius, float depth) {
			foreach (Vector3 p in pointsWithin(pos, radius)) {
				UniCraft.s.addMarchingDensity(p, Mathf.Min(densityAt(p), -depth * (1 - Vector3.Distance(p, pos) / radius)));
			}
			rebuild(pointsWithin(pos, radius));
		}
		// Eases the ground toward the level plane through pos, by strength per second.
		public void flatten(Vector3 pos, float radius, float strength) {
			foreach (Vector3 p in pointsWithin(pos, radius)) {
				UniCraft.s.addMarchingDensity(p, Mathf.Lerp(densityAt(p), pos.y - p.y, Mathf.Clamp01(strength * Time.deltaTime)));
			}
			rebuild(pointsWithin(pos, radius));
		}
	}
}
