using UnityEngine;

namespace Zalritor {
	// An entity's gun: where it aims, where shots leave, and the shots shown for other players.
	public class mgGun : MonoBehaviour {
		public Transform firePoint;
		public bool isEnabled = true;
		public float speedRotClient = 5;
		// Seconds between shots of a gun not on a car (a car's are its baseShootDelay over gunRechargeUpgrade).
		public float shootDelay = 0.2f;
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

		// The client aims where the mouse points (past its own entity) and fires while the left button is held.
		void Update() {
			Player p = pentity ? pentity.player : null;
			if (!p || !p.isClient || p.curEntity != pentity || !pentity.isAlive || !isEnabled || Game.s.isChatFocused) {
				return;
			}
			Ray ray = Game.s.cam.ScreenPointToRay(Input.mousePosition);
			aimPos = Physics.Raycast(ray, out RaycastHit hit, 1000, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)
				&& hit.transform.root != pentity.tf.root ? hit.point : ray.GetPoint(1000);
			mgCar car = pentity as mgCar;
			if (Input.GetMouseButton(0) && Time.time - timeOfLastShowFire >= (car ? car.baseShootDelay / car.gunRechargeUpgrade : shootDelay)) {
				showFire(aimPos, null);
				if (p.netPlayer) {
					p.netPlayer.showFireAim(aimPos, aimPos - firePoint.position);
				}
			}
		}

		// A shot from the fire point toward the aim (or along dir), owned by this gun's entity; a turret recoils.
		public void showFire(Vector3 aim, Vector3? dir) {
			aimPos = aim;
			timeOfLastShowFire = Time.time;
			GameObject prefab = curGunController ? curGunController.projectile.gameObject : weaponLauncher.projectilePrefab;
			Instantiate(prefab, firePoint.position, Quaternion.LookRotation(dir ?? aim - firePoint.position)).GetComponent<mgProjectile>().pentity = pentity;
			GunTurret turret = GetComponent<GunTurret>();
			if (turret) {
				turret.recoilTurret();
			}
		}
	}
}
