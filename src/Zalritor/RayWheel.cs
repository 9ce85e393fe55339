using UnityEngine;

namespace Zalritor {
	public class RayWheel : MonoBehaviour {
		
		private WheelCollider wheelCol;
		private Transform tf;
		// The wheel's place on the car: the ray starts there, not where the wheel was last moved to.
		private Vector3 restPos;
		
		void Awake() {
			tf = transform;
			wheelCol = GetComponent<WheelCollider>();
			restPos = tf.localPosition;
		}
		
		void Update () {
			// Without a WheelCollider on this object the wheel is left where it is.
			if (!wheelCol ) return;

			RaycastHit hit;
			Vector3 wheelCenterPos = tf.parent.TransformPoint(restPos) + tf.TransformVector(wheelCol.center);
			
			// Cast a ray down from the wheel position, hitting something not the car
			if(Physics.Raycast(wheelCenterPos, -wheelCol.transform.up, out hit, (wheelCol.suspensionDistance + wheelCol.radius) * tf.localScale.y ) && hit.transform.root != tf.root) {
				//move over to the new position to touch the ground
				tf.transform.position = hit.point + wheelCol.transform.up*wheelCol.radius * tf.localScale.y;
			} else {
				//otherwise move the ray wheel up to the original wheel	
				tf.transform.position = wheelCenterPos - wheelCol.transform.up*wheelCol.suspensionDistance * tf.localScale.y;
			}
		}
		
	}
}
