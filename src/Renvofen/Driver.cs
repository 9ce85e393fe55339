using UnityEngine;
using Zalritor;

namespace Renvofen {
	// On the player: the car whose entry sphere (a driver seat's trigger) the player stands in.
	public class Driver : MonoBehaviour {
		[System.NonSerialized] public mgCar entryCar;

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
	}
}
