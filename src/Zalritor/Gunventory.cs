using UnityEngine;

namespace Zalritor {
	// A soldier's guns: one of them is in hand.
	public class Gunventory : MonoBehaviour {
		public mgGun[] guns;

		public void changeGun(int gunID) {
			for (int i = 0; i < guns.Length; i++) {
				guns[i].gameObject.SetActive(i == gunID);
			}
		}
	}
}
