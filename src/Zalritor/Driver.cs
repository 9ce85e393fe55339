using UnityEngine;

namespace Zalritor {
	// The player's part that drives: the car it may enter, and getting out of the one it drives.
	public class Driver : MonoBehaviour {
		[System.NonSerialized] public mgCar entryCar;

		public void clientExitCar(bool carIsExploding) {
			mgCar car = GetComponent<Player>().drivingCar;
			if (car) {
				car.netcar.exitCar(car, carIsExploding);
				car.ejectPlayer(carIsExploding);
			}
		}
	}
}
