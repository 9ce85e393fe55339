using UnityEngine;

namespace Zalritor {
	// Keeps moving an object by a velocity it was given, slowing by a damping factor each frame.
	public class InheritVelocity : MonoBehaviour {
		Vector3 vel;
		float damping;

		public void init(Vector3 velocity, float damp) {
			vel = velocity;
			damping = damp;
		}

		void Update() {
			transform.position += vel * Time.deltaTime;
			vel *= damping;
		}
	}
}
