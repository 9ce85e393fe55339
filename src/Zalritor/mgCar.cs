using UnityEngine;
using UnityEngine.Events;

namespace Zalritor {
	// A car or a jet: the entity a player drives, with its driving state and tuning.
	public class mgCar : PlayerEntity {
		[System.Serializable]
		public class JetParams {
			public AircraftCarrier aircraftCarrier;
			// Flying, a jet climbs by climbCoef for each unit of speed over liftSpeed and sinks at most as much under it.
			public float liftSpeed = 30, climbCoef = 0.5f;
			[System.NonSerialized] public bool isOnRunway, wasOnRunway;
		}

		public PentityType pentityType;
		public JetParams jetParams = new JetParams();
		public float maxSpeed = 60;
		// Engine force per unit of mass at full throttle; the turbo tank holds maxTurboJuice.
		public float enginePower = 30, maxTurboJuice = 100;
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
		mgCar ownCar;

		// A race place and time belong to the driver.
		public int rankWon { get { return player.rankWon; } set { player.rankWon = value; } }
		public double rankWonElapsedTime { get { return player.rankWonElapsedTime; } set { player.rankWonElapsedTime = value; } }
		public Vector3 relativeVelocity { get { return tf.InverseTransformDirection(rb.velocity); } }
		public Vector3 apparentVel { get { return rb.velocity; } }
		public float curSpeed { get { return relativeVelocity.z; } }
		public float curSpeedFactor { get { return curVelMag / maxSpeed; } }
		// Height above the ground below.
		public float altitude { get { return Physics.Raycast(tf.position, Vector3.down, out RaycastHit hit) ? hit.distance : tf.position.y; } }

		// A car built from blocks drives on the wheels it was built with, and is let go (its seat was held still as a block).
		public override void init() {
			base.init();
			netcar = GetComponent<NetCar>();
			carSound = GetComponent<CarSound>();
			if (isUniCar) {
				GetComponent<OffroadCarController>().Wheels = System.Array.ConvertAll(GetComponentsInChildren<WheelCollider>(), w => new Offroad_Wheel { wheelCollider = w });
				stopFreezeMode();
			}
		}

		void Start() {
			OnDeath.AddListener(() => { if (carSound) carSound.explode(); });
		}

		// The client drives the car it sits in: W/S throttle, A/D steer, Left Shift turbo while the tank has juice; a dead car's go to zero.
		void Update() {
			if (!isAlive) {
				throttle = engineThrottle = steer = 0;
				turboActive = false;
			}
			if (!player || !player.isClient || player.drivingCar != this || !isAlive || Game.s.isChatFocused) {
				return;
			}
			throttle = Input.GetAxis("Vertical");
			steer = Input.GetAxis("Horizontal") * (GameData.s.settings.invertBackwardsSteering && throttle < 0 ? -1 : 1);
			engineThrottle = throttle * enginePower;
			bool turbo = Input.GetKey(KeyCode.LeftShift) && turboJuice > (turboActive ? 0 : startTurboCost);
			if (turbo != turboActive) {
				turboActive = turbo;
				if (turbo) {
					turboJuice -= startTurboCost;
				}
				if (carSound) {
					if (turbo) carSound.startTurbo(); else carSound.stopTurbo();
				}
			}
			turboJuice = turboActive ? Mathf.Max(0, turboJuice - turboJuiceBurnRate * Time.deltaTime)
				: Mathf.Min(maxTurboJuice, turboJuice + turboJuiceRechargeRate * Time.deltaTime);
		}

		// Water slows the car (a splash as it goes in); a driven car skids by its sideways speed.
		void FixedUpdate() {
			recordSpeed = Mathf.Max(recordSpeed, curVelMag);
			cOnWater = isInLake ? cOnWater + 1 : 0;
			if (cOnWater > 0) {
				rb.velocity *= waterFrict;
			}
			if (carSound && player) {
				if (cOnWater == 1) carSound.splash();
				if (wheelsOnGround > 0) carSound.Skid(Mathf.Abs(relativeVelocity.x) * 0.1f);
			}
			if (pentityType == PentityType.Jet) {
				fly();
			}
		}

		// A jet off its runway flies (its take-off sounds as it leaves): its engine pushes it in the air too, and its speed
		// holds it up, so the throttle climbs and slowing down descends; A/D turn it as a car turns in the air.
		void fly() {
			if (jetParams.wasOnRunway && !jetParams.isOnRunway && carSound) {
				carSound.takeOff();
			}
			jetParams.wasOnRunway = jetParams.isOnRunway;
			if (jetParams.isOnRunway) {
				return;
			}
			float speed = curSpeed, climb = rb.velocity.y;
			if (wheelsOnGround == 0) {
				// In the air its engine pushes it on and its wings keep it going where its nose points.
				speed = Mathf.Max(0, speed + engineThrottle * throttleCoef * Time.deltaTime);
				rb.velocity = tf.forward * speed;
			}
			rb.velocity = rb.velocity.newY(Mathf.Max(climb, (speed - jetParams.liftSpeed) * jetParams.climbCoef));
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

		// A player takes the wheel; one already in it gets out. A player without a soldier leaves its own car for this
		// one (ownCar) and goes back to it on getting out.
		public void insertPlayer(Player p, bool silent) {
			if (player && player != p) {
				ejectPlayer(false);
			}
			if (p.drivingCar && p.drivingCar != this && !p.soldier) {
				ownCar = p.drivingCar;
				ownCar.ejectPlayer(false);
			}
			player = p;
			p.curEntity = p.drivingCar = this;
			if (carSound) {
				carSound.enabled = true;
			}
			// The client's camera turns to the car it takes, as GameManager turns it to the starting car.
			if (p.isClient && carCam && Game.s.carCam) {
				carCam.init();
				carCam.startCam();
			}
			if (!silent) {
				OnPlayerInserted.Invoke();
			}
		}

		public void ejectPlayer(bool carIsExploding) {
			if (player) {
				player.drivingCar = null;
				if (player.soldier) {
					player.curEntity = player.soldier;
					player.soldier.tf.position = tf.position - tf.right * 3;
				} else if (ownCar) {
					ownCar.insertPlayer(player, false);
				}
				player = null;
				ownCar = null;
			}
			throttle = engineThrottle = steer = 0;
			turboActive = false;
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
