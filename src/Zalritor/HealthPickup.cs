using UnityEngine;

namespace Zalritor {
	// A pickup (the vending machine's soda): the player entity that touches it gains its health, and it is gone.
	public class HealthPickup : MonoBehaviour {
		public float healthAmount = 25;

		void OnTriggerEnter(Collider other) {
			PlayerEntity P = other.transform.root.GetComponent<PlayerEntity>();
			if (P && P.isAlive) {
				P.addHealth(healthAmount, PlayerEntity.InjuryCause.None);
				Destroy(gameObject);
			}
		}
	}
}
