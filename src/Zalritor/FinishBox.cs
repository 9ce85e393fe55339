using UnityEngine;

namespace Zalritor {
	// Fireworks of the winning base: its children show while active.
	public class FinishBox : MonoBehaviour {
		public void activate() {
			showChildren(true);
		}

		public void reset() {
			showChildren(false);
		}

		void showChildren(bool show) {
			foreach (Transform child in transform) {
				child.gameObject.SetActive(show);
			}
		}
	}
}
