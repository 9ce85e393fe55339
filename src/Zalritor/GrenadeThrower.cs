using UnityEngine;

namespace Zalritor {
	// Throws a grenade toward the entity's aim, at most once per delay.
	public class GrenadeThrower : MonoBehaviour {
		public GameObject grenadePrefab;
		public float throwSpeed = 20, delay = 1;
		float timeOfLastThrow = -999;

		public void tryThrowGrenade() {
			if (Time.time - timeOfLastThrow < delay) {
				return;
			}
			timeOfLastThrow = Time.time;
			Vector3 aim = GetComponentInParent<PlayerEntity>().gun.aimPos;
			GameObject grenade = Instantiate(grenadePrefab, transform.position, Quaternion.identity);
			grenade.GetComponent<Rigidbody>().velocity = (aim - transform.position).normalized * throwSpeed;
		}
	}
}
