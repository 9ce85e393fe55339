using UnityEngine;

namespace Zalritor {
	// The player's part that drives: on foot in a car's entry sphere, E enters that car; else E enters the nearest free pickup
	// car within enterDist; in a pickup car, E gets out.
	public class Driver : MonoBehaviour {
		public float enterDist = 6;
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

		void Update() {
			Player p = GetComponent<Player>();
			if (!p.isClient || !p.isAlive || !Input.GetKeyDown(KeyCode.E) || Game.s.isChatFocused) {
				return;
			}
			if (p.drivingCar && p.drivingCar.isPickUp) {
				clientExitCar(false);
			} else if (entryCar && !p.isInCar) {
				clientEnterCar();
			} else if (CarManager.s) {
				entryCar = null;
				float nearest = enterDist;
				foreach (mgCar car in CarManager.s.getPickupCarsInRadius(enterDist, p.tf.position)) {
					if (Vector3.Distance(car.tf.position, p.tf.position) <= nearest) {
						nearest = Vector3.Distance(car.tf.position, p.tf.position);
						entryCar = car;
					}
				}
				if (entryCar) {
					clientEnterCar();
				}
			}
		}

		// The client takes the wheel here, then the master decides for everyone (NetCar.enterCar); a car built from blocks is
		// this client's own test drive: its build tools are put away.
		public void clientEnterCar() {
			entryCar.insertPlayer(GetComponent<Player>(), false);
			if (entryCar.isUniCar) {
				GetComponent<Renvofen.UniPlayer>().enterCar();
			} else {
				entryCar.netcar.enterCar(entryCar);
			}
		}

		public void clientExitCar(bool carIsExploding) {
			mgCar car = GetComponent<Player>().drivingCar;
			if (car) {
				car.netcar.exitCar(car, carIsExploding);
				car.ejectPlayer(carIsExploding);
			}
			entryCar = null;
		}
	}
}
