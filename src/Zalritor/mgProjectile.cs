using UnityEngine;

namespace Zalritor {
	// A shot: flies forward at its speed, deals its damage, blasts where it hits, splashes in water.
	public class mgProjectile : MonoBehaviour {
		public float damage = 10, speed = 200, lifeTime = 3;
		public GameObject blastPrefab, splashPrefab, holePrefab;
		// The entity whose gun fired it.
		[System.NonSerialized] public PlayerEntity pentity;

		void Start() {
			Destroy(gameObject, lifeTime);
		}

		void Update() {
			transform.Translate(0, 0, speed * Time.deltaTime);
		}

		// Passes through its own entity. A hit on a player's entity is reported by the shooter's client (a bot's by the
		// master) through RPCdoDamage, and leaves a hole in it; a hit on an empty pickup car damages it here.
		void OnCollisionEnter(Collision col) {
			PlayerEntity target = col.transform.GetComponentInParent<PlayerEntity>();
			if (target && target == pentity) {
				return;
			}
			Vector3 point = col.contacts.Length > 0 ? col.contacts[0].point : transform.position;
			Player shooter = pentity ? pentity.player : null;
			if (target && shooter && (shooter.isClient || shooter.isBot && PhotonNetwork.isMasterClient)) {
				float dmg = -damage * (pentity is mgCar car ? car.damageUpgrade : 1);
				if (!target.player) {
					if (CarManager.s) CarManager.s.causeDamage(target, dmg);
				} else if (Game.s.client.netPlayer) {
					Game.s.client.netPlayer.photonView.RPC("RPCdoDamage", PhotonTargets.All, shooter.photonID, target.player.photonID, dmg, point - target.tf.position);
				} else {
					target.addHealth(dmg, PlayerEntity.InjuryCause.Projectile);
				}
			}
			if (target && holePrefab) {
				Instantiate(holePrefab, point, transform.rotation, target.tf);
			}
			if (blastPrefab) {
				Destroy(Instantiate(blastPrefab, point, Quaternion.identity), 2);
			}
			Destroy(gameObject);
		}

		public void splash() {
			if (splashPrefab) {
				Destroy(Instantiate(splashPrefab, transform.position, Quaternion.identity), 2);
			}
			Destroy(gameObject);
		}
	}
}
