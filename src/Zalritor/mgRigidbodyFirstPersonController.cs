using UnityEngine;

namespace Zalritor {
	// The player's rigidbody first-person controller.
	[RequireComponent(typeof(Rigidbody))]
	public class mgRigidbodyFirstPersonController : MonoBehaviour {
		Rigidbody rb;

		void Awake() {
			rb = GetComponent<Rigidbody>();
		}

		// An impulse: the player is knocked by force/mass at once.
		public void push(Vector3 force) {
			rb.AddForce(force, ForceMode.Impulse);
		}
	}
}
