using UnityEngine;
using UnityEngine.Events;

namespace Zalritor {
	// What a player plays in the world (a car, a jet, a soldier): health, home base, carried flag, gun and upgrades.
	public class PlayerEntity : MonoBehaviour {
		public enum InjuryCause { None, Suicide, Projectile, CarExplosion }

		public float baseHealth = 100;
		// Damage taken is scaled by armorCoef (0 makes the entity invincible).
		public float armorCoef = 1;
		// Each upgrade level adds this part of the base value.
		public float upgradeCoef = 0.2f;
		public float turboJuiceBurnRate = 1;
		public Vector3 flagPos = new Vector3(0, 2, 0);
		public int netID;
		public bool isPickUp, isBuilt;
		public UnityEvent OnDeath = new UnityEvent(), OnRevived = new UnityEvent();
		[System.NonSerialized] public Player player;
		[System.NonSerialized] public float health, maxHealth, prevFlagDroppedTime;
		[System.NonSerialized] public bool isAlive = true;
		[System.NonSerialized] public int[] upgrades = new int[Game.totalUpgrades];
		[System.NonSerialized] public Flag flagAttached;
		[System.NonSerialized] public Base homeBase;
		[System.NonSerialized] public Transform tf, spawnTF;
		[System.NonSerialized] public Rigidbody rb;
		[System.NonSerialized] public mgGun gun;
		[System.NonSerialized] public CarCam carCam;

		public bool hasPlayer { get { return player != null; } }
		public float curVelMag { get { return rb ? rb.velocity.magnitude : 0; } }
		public float distToCam { get { return Vector3.Distance(tf.position, Game.s.cam.transform.position); } }

		void Awake() {
			init();
			health = maxHealth = baseHealth;
		}

		// Finds the parts again, for an entity whose parts were added after it (a car built from blocks).
		public virtual void init() {
			tf = transform;
			rb = GetComponent<Rigidbody>();
			gun = GetComponentInChildren<mgGun>();
			carCam = GetComponent<CarCam>();
		}

		// Levels by upgrade number (Game.kSpeed...); a car applies the rest to its driving stats.
		public virtual void assignUpgrades(int[] levels) {
			upgrades = levels;
			health = maxHealth = baseHealth * (1 + levels[Game.kShield] * upgradeCoef);
		}

		public void addHealth(float amount, InjuryCause cause) {
			if (amount < 0) {
				amount *= armorCoef;
			}
			updateHealth(health + amount, cause);
		}

		public void updateHealth(float newHealth, InjuryCause cause) {
			health = Mathf.Min(newHealth, maxHealth);
			if (health <= 0 && isAlive) {
				health = 0;
				isAlive = false;
				print(name + " died: " + cause);
				if (flagAttached) {
					player.killedHoldingFlag = true;
					flagAttached.drop(player.nickname + " died");
				}
				OnDeath.Invoke();
			}
		}

		// XP for killing this entity: the settings' XP for a kill, double for a flag carrier, none for a teammate.
		public int getXPEarnedForKill(PlayerEntity killer) {
			if (killer.player.teamName == player.teamName) {
				return 0;
			}
			float xp = GameData.s.settings.xpEarnedForKill * GameData.s.settings.earnXPcoef;
			if (player.killedHoldingFlag) {
				xp *= Game.xpEarnedForKillingFlagHolderCoef;
			}
			return Mathf.RoundToInt(xp);
		}

		public void grabFlag(Flag flag) {
			flag.attachTo(this, "grabFlag");
		}

		// Capture the flag, seen by the client: touching the enemy flag grabs it (if this kind of vehicle may), touching its own base with it scores.
		void OnTriggerEnter(Collider col) {
			if (Game.arenaMode != ArenaMode.CaptureTheFlag || !isAlive || !player || !player.isClient) {
				return;
			}
			Flag flag = col.GetComponent<Flag>();
			mgCar car = this as mgCar;
			if (flag && flag.teamNameTxt == player.enemyTeamName && (!car || (car.pentityType == PentityType.Jet ? Game.s.jetsCanGrabFlag : Game.s.carsCanGrabFlag))) {
				grabFlag(flag);
			} else if (flagAttached && homeBase && col.GetComponentInParent<Base>() == homeBase) {
				GameManager.s.ClientWonFlag();
			}
		}

		public void showDamageBlast(PlayerEntity shooter, mgProjectile projectile, Vector3 pos) {
			if (projectile && projectile.blastPrefab) {
				Destroy(Instantiate(projectile.blastPrefab, pos, Quaternion.identity), 2);
			}
		}

		public void startFreezeMode() {
			if (rb) {
				rb.velocity = rb.angularVelocity = Vector3.zero;
				rb.isKinematic = true;
			}
		}
		public void stopFreezeMode() {
			if (rb) {
				rb.isKinematic = false;
			}
		}

		public void initPos(Transform spawn) {
			spawnTF = spawn;
			tf.position = spawn.position;
			tf.rotation = spawn.rotation;
			if (rb) {
				rb.velocity = rb.angularVelocity = Vector3.zero;
			}
		}

		// Alive again with full health, at the home base.
		public void beginNextRound() {
			isAlive = true;
			health = maxHealth;
			if (player) {
				player.startLife();
			}
			if (homeBase) {
				initPos(homeBase.spawnTF);
			}
			stopFreezeMode();
			OnRevived.Invoke();
		}
	}
}
