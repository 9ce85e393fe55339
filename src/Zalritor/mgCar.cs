using UnityEngine;
using UnityEngine.Events;

namespace Zalritor {
	// A car or a jet: the entity a player drives, with its driving state and tuning.
	public class mgCar : PlayerEntity {
		[System.Serializable]
		public class JetParams {
			public AircraftCarrier aircraftCarrier;
			[System.NonSerialized] public bool isOnRunway;
		}

		public PentityType pentityType;
		public JetParams jetParams = new JetParams();
		public float maxSpeed = 60;
		public float throttleCoef = 1, turboThrottleCoef = 1, airTurboCoef = 1, steerCoef = 1, rotSpeedToVelCoef = 0.01f;
		public float groundFrict = 0.99f, airFrict = 0.999f, airSteerFrict = 0.9f, waterFrict = 0.95f, extraGrav;
		public bool canSteerInAir = true, rollStuntEnabled;
		public float jumpForce, jumpInitForce, startTurboCost, turboJuice = 100, turboJuicePressedBenefit, turboJuicePressedTimeCap;
		public float healthRegenRate = 1, turboJuiceRechargeRate = 1, damageUpgrade = 1, gunRechargeUpgrade = 1, baseShootDelay = 0.2f;
		public int maxJumpFrames;
		public GameObject fx_spark, fx_grass;
		public Collider netSphereCol;
		public UnityEvent OnPlayerInserted = new UnityEvent(), OnEngineTurnedOff = new UnityEvent();
		[System.NonSerialized] public float throttle, engineThrottle, steer, prevSteerDir, recordSpeed, underwaterDepth;
		[System.NonSerialized] public int wheelsOnGround, prevWheelsOnGround, cOnWater;
		[System.NonSerialized] public bool turboActive, optimized, isInLake, isUniCar;
		[System.NonSerialized] public NetCar netcar;
		[System.NonSerialized] public CarSound carSound;

		// A race place and time belong to the driver.
		public int rankWon { get { return player.rankWon; } set { player.rankWon = value; } }
		public double rankWonElapsedTime { get { return player.rankWonElapsedTime; } set { player.rankWonElapsedTime = value; } }
		public Vector3 relativeVelocity { get { return tf.InverseTransformDirection(rb.velocity); } }
		public Vector3 apparentVel { get { return rb.velocity; } }
		public float curSpeed { get { return relativeVelocity.z; } }
		public float curSpeedFactor { get { return curVelMag / maxSpeed; } }
		// Height above the ground below.
		public float altitude { get { return Physics.Raycast(tf.position, Vector3.down, out RaycastHit hit) ? hit.distance : tf.position.y; } }

		public override void init() {
			base.init();
			netcar = GetComponent<NetCar>();
			carSound = GetComponent<CarSound>();
		}

		void FixedUpdate() {
			recordSpeed = Mathf.Max(recordSpeed, curVelMag);
		}

		public override void assignUpgrades(int[] levels) {
			base.assignUpgrades(levels);
			throttleCoef = 1 + levels[Game.kSpeed] * upgradeCoef;
			damageUpgrade = 1 + levels[Game.kGunDamage] * upgradeCoef;
			gunRechargeUpgrade = 1 + levels[Game.kGunRecharge] * upgradeCoef;
			healthRegenRate = 1 + levels[Game.kShieldRecharge] * upgradeCoef;
			turboThrottleCoef = 1 + levels[Game.kTurbo] * upgradeCoef;
			turboJuiceRechargeRate = 1 + levels[Game.kTurboRecharge] * upgradeCoef;
		}

		// A player takes the wheel; one already in it gets out.
		public void insertPlayer(Player p, bool silent) {
			if (player && player != p) {
				ejectPlayer(false);
			}
			player = p;
			p.curEntity = p.drivingCar = this;
			p.isInCar = true;
			if (!silent) {
				OnPlayerInserted.Invoke();
			}
		}

		public void ejectPlayer(bool carIsExploding) {
			if (player) {
				player.drivingCar = null;
				player.isInCar = false;
				if (player.soldier) {
					player.curEntity = player.soldier;
				}
				player = null;
			}
			throttle = engineThrottle = steer = 0;
			OnEngineTurnedOff.Invoke();
			if (carIsExploding) {
				updateHealth(0, InjuryCause.CarExplosion);
			}
		}

		// Back at the kick-off spot for the next soccer round.
		public void beginNextSoccarRound() {
			beginNextRound();
		}
	}
}
