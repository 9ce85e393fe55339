using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
	// The Garage scene's readout: each frame it writes the level of each stat (its dots image) and the parts the
	// driver wears (their materials), so `show` prints what the garage shows as images and models.
	public class GarageReadout : MonoBehaviour {
		public Text levels, driver;

		void Update() {
			Transform dots = GameObject.Find("Dots").transform;
			levels.text = "levels: " + string.Join(", ", Scenes.StatNames.Select((n, i) => n + " " + dots.GetChild(i).GetComponent<Image>().sprite?.name));
			driver.text = "driver: " + string.Join(", ", GameObject.Find("Driver").GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial.name));
		}
	}
}
