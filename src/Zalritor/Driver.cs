using UnityEngine;

namespace Zalritor {
	// The player's part that drives: the car it may enter, and getting out of the one it drives.
	public class Driver : MonoBehaviour {
		[System.NonSerialized] public mgCar entryCar;

		// A car's entry sphere (a trigger on the car, e.g. a built driver seat's) makes it the car to enter while the player is in it.
		void OnTriggerEnter(Collider other) {
			mgCar car = other.GetComponentInParent<mgCar>();
			if (car) {
				entryCar = car;
			}
		}
		void OnTriggerExit(Collider other) {
			if (entryCar && other.GetComponentInParent<mgCar>() == entryCar) {
				entryCar = null;
			}
		}

		public void clientExitCar(bool carIsExploding) {
			mgCar car = GetComponent<Player>().drivingCar;
			if (car) {
				car.netcar.exitCar(car, carIsExploding);
				car.ejectPlayer(carIsExploding);
			}
		}
	}
}
