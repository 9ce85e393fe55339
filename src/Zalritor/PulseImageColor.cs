using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	// Pulses the transparency of the object's texts and images (the client's row of the results).
	public class PulseImageColor : MonoBehaviour {
		public float rate = 3;
		Graphic[] graphics;

		void Start() {
			graphics = GetComponentsInChildren<Graphic>();
		}

		void Update() {
			foreach (Graphic gr in graphics) {
				Color c = gr.color;
				c.a = 0.75f + 0.25f * Mathf.Sin(Time.time * rate);
				gr.color = c;
			}
		}
	}
}
