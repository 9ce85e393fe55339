using UnityEngine;

namespace Zalritor {
	// An entity's gun: where it aims, where shots leave, and the shots shown for other players.
	public class mgGun : MonoBehaviour {
		public Transform firePoint;
		public bool isEnabled = true;
		public float speedRotClient = 5;
		[System.NonSerialized] public Vector3 aimPos;
		[System.NonSerialized] public float timeOfLastShowFire;
		[System.NonSerialized] public bool isPanning;
		[System.NonSerialized] public PlayerEntity pentity;
		[System.NonSerialized] public GunController curGunController;
		[System.NonSerialized] public WeaponLauncher weaponLauncher;

		void Awake() {
			pentity = GetComponentInParent<PlayerEntity>();
			curGunController = GetComponentInChildren<GunController>();
			weaponLauncher = GetComponentInChildren<WeaponLauncher>();
			reset();
		}

		public void reset() {
			aimPos = firePoint.position + firePoint.forward * 100;
			timeOfLastShowFire = 0;
		}

		// A shot from the fire point toward the aim (or along dir).
		public void showFire(Vector3 aim, Vector3? dir) {
			aimPos = aim;
			timeOfLastShowFire = Time.time;
			GameObject prefab = curGunController ? curGunController.projectile.gameObject : weaponLauncher.projectilePrefab;
			Instantiate(prefab, firePoint.position, Quaternion.LookRotation(dir ?? aim - firePoint.position));
		}
	}
}
