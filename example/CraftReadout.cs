using System.Collections.Generic;
using System.Linq;
using Renvofen;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;
using static Example.Scenes;

namespace Example {
	// The Craft scene's readout: each frame it writes what the block world holds into its Texts, so `show` prints it: where the
	// view aims, the placed blocks (with their heat), the loose ones that fell, the terrain's density where aimed, the height of the sculpted
	// ground in the columns around it (TerraGen's "Renvofen" colliders) and the built car.
	public class CraftReadout : MonoBehaviour {
		public Text aim, blocks, terrain, car;

		static string L(IEnumerable<string> items) => items.Any() ? string.Join(", ", items) : "none";
		void LateUpdate() {
			UniCraft uc = UniCraft.s;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			bool hits = Physics.Raycast(ray, out RaycastHit hit, 64, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
			UniPlayer up = uc.uniPlayer;
			aim.text = "view from " + V(Camera.main.transform.position) + (hits ? " aims at " + hit.collider.name + " " + V(hit.point) : " aims at nothing") +
				(up && up.editMode ? "; tool " + up.curBlockType + (up.curRotationNum > 1 ? " turned " + (up.curRotationNum - 1) * 90 : "") : "");
			blocks.text = "placed " + L(uc.blocks.Values.Where(b => b.isPlayerCreated).Select(b => b.type + " " + V(b.pos) + (b.rot > 0 ? " turned " + b.rot * 90 : "") +
				(b.temperature > 0 ? " at " + b.temperature.ToString("0") + " deg" : ""))) + "; fallen " +
				L(FindObjectsOfType<BlockObj>().Where(o => o.GetComponent<Rigidbody>() && !o.GetComponent<Rigidbody>().isKinematic && !o.GetComponent<mgCar>())
				.Select(o => o.type + " at " + V(o.transform.position)));
			Vector3 cell = new int3(hit.point - WorldMeshGenerator.offsetV).v();
			float[] tops = FindObjectsOfType<BoxCollider>().Where(b => b.enabled && b.tag == "Renvofen" && Mathf.Abs(b.transform.position.x - cell.x) <= 1 &&
				Mathf.Abs(b.transform.position.z - cell.z) <= 1).Select(b => b.bounds.max.y).ToArray();
			terrain.text = "terrain: " + uc.marchingDensities.Count + " points set" + (hits ? "; density at " + V(cell) + " " + (uc.marchingDensities.ContainsKey(cell) ? uc.marchingDensities[cell].ToString("0.00") : "as the ground") : "") +
				(hits && tops.Length > 0 ? "; ground around it from " + tops.Min().ToString("0.00") + " to " + tops.Max().ToString("0.00") : "");
			mgCar built = FindObjectsOfType<mgCar>().FirstOrDefault(c => c.isBuilt);
			car.text = built ? "car at " + V(built.tf.position) + " of " + built.GetComponentsInChildren<BlockObj>().Length + " blocks, " +
				built.GetComponentsInChildren<SuperWheel>().Length + " wheels, driven by " + (built.player ? built.player.nickname : "nobody") +
				", speed " + built.curVelMag.ToString("0.0") : "no car built";
		}
	}
}
