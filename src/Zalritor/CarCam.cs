using UnityEngine;

namespace Zalritor {
	// The camera arm of the client's car: the main camera follows the car from behind.
	public class CarCam : MonoBehaviour {
		public static CarCam s;
		public GameObject arrowPointer;
		public Vector3 camOffset = new Vector3(0, 5, -12);
		public float followRate = 5;
		[System.NonSerialized] public Transform carTF;
		[System.NonSerialized] public bool inited, viewModeCockpit, following;
		Transform camTF;

		// The camera follows one car: the one before stops following.
		public void init() {
			if (s) s.following = false;
			s = this;
			Game.s.carCam = this;
			carTF = transform;
			camTF = Game.s.cam.transform;
			inited = true;
		}

		public void startCam() {
			following = true;
			moveCamToCar();
		}

		public void moveCamToCar() {
			camTF.position = carTF.TransformPoint(camOffset);
			camTF.LookAt(carTF);
		}

		public void beginNextRound() {
			moveCamToCar();
		}

		void LateUpdate() {
			if (following) {
				camTF.position = Vector3.Lerp(camTF.position, carTF.TransformPoint(camOffset), Time.deltaTime * followRate);
				camTF.LookAt(carTF);
			}
		}
	}
}
