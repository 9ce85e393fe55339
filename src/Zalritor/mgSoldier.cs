using UnityEngine;

namespace Zalritor {
	// A player on foot: moved by its controller, with its guns, grenades and the driver part that enters cars.
	public class mgSoldier : PlayerEntity {
		public GameObject bodyMesh;
		[System.NonSerialized] public bool inFirstPersonMode;
		[System.NonSerialized] public mgRigidbodyFirstPersonController controller;
		[System.NonSerialized] public Gunventory gunventory;
		[System.NonSerialized] public GrenadeThrower grenadeThrower;
		[System.NonSerialized] public Driver driver;

		public override void init() {
			base.init();
			controller = GetComponent<mgRigidbodyFirstPersonController>();
			gunventory = GetComponentInChildren<Gunventory>();
			grenadeThrower = GetComponentInChildren<GrenadeThrower>();
			driver = GetComponentInParent<Driver>();
		}
	}
}
