using UnityEngine;

namespace Zalritor {
	// A launcher and the projectile prefab it fires.
	public class WeaponLauncher : MonoBehaviour {
		public GameObject projectilePrefab;
	}
}
