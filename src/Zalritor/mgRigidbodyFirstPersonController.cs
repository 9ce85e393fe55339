using UnityEngine;

namespace Zalritor {
	// Moves a soldier's rigidbody from its inputs (set from the keys for the client, from the network for others).
	public class mgRigidbodyFirstPersonController : MonoBehaviour {
		public float walkSpeed = 6, sprintCoef = 2, jumpSpeed = 6;
		[System.NonSerialized] public float inputVertical, inputSideways;
		[System.NonSerialized] public bool inputIsSprinting, inputIsJumping, inputIsCrouching;
		Rigidbody rb;

		void Awake() {
			rb = GetComponent<Rigidbody>();
		}

		void FixedUpdate() {
			Vector3 move = (transform.forward * inputVertical + transform.right * inputSideways) * walkSpeed * (inputIsSprinting ? sprintCoef : 1);
			rb.velocity = new Vector3(move.x, inputIsJumping ? jumpSpeed : rb.velocity.y, move.z);
		}

		public void push(Vector3 force) {
			rb.AddForce(force, ForceMode.Impulse);
		}
	}
}
