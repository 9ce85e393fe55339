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

		// The client's own soldier reads its keys: W/S walk, A/D step aside, Left Shift sprints, a press of Space jumps;
		// in a car or while chatting it stands still.
		void Update() {
			Player p = GetComponent<PlayerEntity>().player;
			if (!p || !p.isClient) {
				return;
			}
			bool free = !p.isInCar && !Game.s.isChatFocused;
			inputVertical = free ? Input.GetAxis("Vertical") : 0;
			inputSideways = free ? Input.GetAxis("Horizontal") : 0;
			inputIsSprinting = free && Input.GetKey(KeyCode.LeftShift);
			inputIsJumping = free && Input.GetKeyDown(KeyCode.Space);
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
