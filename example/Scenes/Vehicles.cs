using System.Reflection;
using UnityEngine;
using Zalritor;

namespace Example {
	// Vehicles and combat: the driving, sound and gun parts of the car prefabs, the projectiles, the pickup car and the
	// jet; the Arena's pickup cars (CarManager) and lake; the "Carrier" map, where each player flies a jet from its
	// team's aircraft carrier, with a heart target, a deck cannon and bots to fight.
	public static partial class Scenes {
		static void RegisterCarrier() {
			Host.RegisterScene("Carrier", () => Map(PlayMode.Arena, ArenaMode.CaptureTheFlag, false, typeof(GameManager), CarrierObjects));
		}

		static AudioClip Clip(string name, float secs = 0.5f) => AudioClip.Create(name, (int)(44100 * secs), 1, 44100, false);

		// A car: its body (Rigidbody, box, mgCar and the camera arm), four wheels (WheelCollider, RayWheel), the offroad
		// controller and its centre of mass, the engine sounds, NetCar, the "NetSphere" trigger that lakes and carriers see,
		// the driver (MTAvatar, dressed by its player's avatarConfig) and a turret whose gun fires projectile.
		static mgCar CarParts(GameObject car, GameObject projectile) {
			car.tag = "Player";
			car.AddComponent<Rigidbody>().mass = 1000;
			car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
			mgCar mg = car.AddComponent<mgCar>();
			car.AddComponent<CarCam>();
			mg.steerCoef = 0.3f;
			mg.startTurboCost = 5;
			mg.turboJuiceBurnRate = 20;
			OffroadCarController drive = car.AddComponent<OffroadCarController>();
			drive.MotorPower = 500;
			drive.Wheels = new Offroad_Wheel[4];
			for (int i = 0; i < 4; i++) {
				WheelCollider wc = Obj("Wheel" + i, car.transform, new Vector3(i % 2 == 0 ? -1 : 1, -0.2f, i < 2 ? 1.5f : -1.5f)).AddComponent<WheelCollider>();
				wc.radius = 0.4f;
				wc.gameObject.AddComponent<RayWheel>();
				drive.Wheels[i] = new Offroad_Wheel { wheelCollider = wc, Steering = i < 2 };
			}
			drive.CenterOfMass = Obj("CenterOfMass", car.transform, new Vector3(0, -0.3f, 0)).transform;
			drive.CenterOfMass.gameObject.AddComponent<CenterOfMass>();
			CarSound snd = car.AddComponent<CarSound>();
			foreach (FieldInfo f in typeof(CarSound).GetFields()) {
				if (f.FieldType == typeof(AudioClip)) f.SetValue(snd, Clip(f.Name));
			}
			snd.engineReg = new[] { Clip("idle"), Clip("revs") };
			snd.engRegSpeed = new[] { 0f, 40f };
			car.AddComponent<NetCar>();
			SphereCollider net = Obj("NetSphere", car.transform).AddComponent<SphereCollider>();
			net.isTrigger = true;
			net.radius = 2.5f;
			mg.netSphereCol = net;
			mg.fx_spark = mg.fx_grass = Prefab("Sparks", null);
			MTAvatar driver = Obj("Driver", car.transform, new Vector3(0, 0.5f, 0)).AddComponent<MTAvatar>();
			driver.allFabs = Prefab("AvatarParts", AvatarParts);
			driver.isEditor = false;

			Transform turret = Obj("Turret", car.transform, new Vector3(0, 1, 0)).transform;
			Transform tip = Obj("GunTip", Obj("Shaft", turret, new Vector3(0, 0.3f, 0)).transform, new Vector3(0, 0, 2.5f)).transform;
			GameObject gun = Obj("Gun", car.transform, new Vector3(0, 1.3f, 2.5f));
			gun.AddComponent<mgGun>().firePoint = tip;
			gun.AddComponent<GunTurret>();
			gun.AddComponent<WeaponLauncher>().projectilePrefab = projectile;
			return mg;
		}

		// A shot: tag "Bullet" (a lake splashes it) or "projectile" (a rocket, which the heart counts).
		static GameObject ProjectilePrefab(string name, string tag, float damage, float speed) {
			return Prefab(name, p => {
				p.tag = tag;
				p.AddComponent<Rigidbody>().useGravity = false;
				p.AddComponent<SphereCollider>().radius = 0.3f;
				mgProjectile pr = p.AddComponent<mgProjectile>();
				pr.damage = damage;
				pr.speed = speed;
				pr.blastPrefab = Prefab("Blast", null);
				pr.splashPrefab = Prefab("Splash", null);
				pr.holePrefab = Prefab("BulletHole", h => h.AddComponent<BulletHole>());
			});
		}
		static GameObject BulletPrefab() => ProjectilePrefab("Bullet", "Bullet", 10, 100);
		static GameObject RocketPrefab() => ProjectilePrefab("Rocket", "projectile", 40, 80);

		// The car CarManager puts on its spawns.
		static GameObject PickupPrefab() => Prefab("Pickup", car => CarParts(car, BulletPrefab()));

		// The Carrier map's network player: the jet itself (PhotonView, mgNetPlayer with its Player), which GameManager
		// launches from its team's carrier, with its landing gear, engine glow and contrail; it fires rockets.
		static GameObject JetPlayerPrefab() {
			return Prefab("JetPlayer", jet => {
				mgCar mg = CarParts(jet, RocketPrefab());
				mg.pentityType = PentityType.Jet;
				mg.airTurboCoef = 3;
				// Flying, its drag holds it to the speed a car reaches on the ground, and it turns as fast at any speed.
				mg.airFrict = 0.99f;
				mg.rotSpeedToVelCoef = 0;
				jet.AddComponent<PhotonView>();
				jet.AddComponent<mgNetPlayer>();
				Obj("Gear", jet.transform, new Vector3(0, -0.5f, 0)).AddComponent<Animator>().gameObject.AddComponent<LandingGear>();
				GameObject glow = Obj("Exhaust", jet.transform, new Vector3(0, 0, -2));
				glow.AddComponent<ParticleSystem>();
				glow.AddComponent<LensFlare>();
				glow.AddComponent<Halo>();
				glow.AddComponent<JetEffect>();
				Obj("WingTip", jet.transform, new Vector3(3, 0, 0)).AddComponent<TrailRenderer>().gameObject.AddComponent<Contrail>();
			});
		}

		// The Arena's pickup cars: one beside each team's spawn, the red one facing the lake to the west of the red base.
		static void ArenaVehicles() {
			Vector3 red = GameObject.Find("BaseTeam-red").transform.position, blue = GameObject.Find("BaseTeam-blue").transform.position;
			GameObject spawns = Obj("CarSpawns");
			Obj("CarSpawnRed", spawns.transform, red + new Vector3(-5, 1, 0)).transform.rotation = Quaternion.LookRotation(Vector3.left);
			Obj("CarSpawnBlue", spawns.transform, blue + new Vector3(5, 1, 0)).transform.rotation = Quaternion.LookRotation(Vector3.right);
			CarManager cm = Obj("CarManager").AddComponent<CarManager>();
			cm.carPrefabs = new[] { PickupPrefab() };
			SetField(cm, "carSpawnsObj", spawns);
			// A flooded field: the water stands 1.5 above the ground, a car sinks at most 0.8 below it.
			GameObject lake = Obj("Lake", null, red + new Vector3(-40, 0, 0));
			TriggerBox(lake, new Vector3(30, 4, 30));
			Lake l = lake.AddComponent<Lake>();
			l.waterSurfaceTF = Obj("WaterSurface", lake.transform, new Vector3(0, 1.5f, 0)).transform;
			l.maxDepth = 0.8f;
			Readout();
		}

		// The red carrier heads south from the middle to the blue base, which lies past where its jets come down, the blue
		// one heads north to the east; a heart floats past the red runway, a cannon stands on the red deck and a bot at
		// each base, the red one west of the red carrier. The ground reaches 2000 out, as far as the jets fly (a heart comes
		// back up to 1100 ahead of its shooter).
		static void CarrierObjects() {
			GameObject.Find("Game").GetComponent<GameManager>().playerPrefab = JetPlayerPrefab();
			GameObject.Find("Ground").transform.localScale = new Vector3(4000, 1, 4000);
			GameObject.Find("BaseTeam-red").transform.position = new Vector3(-60, 0, 100);
			GameObject.Find("BaseTeam-blue").transform.position = new Vector3(0, 0, -190);
			Carrier(TeamName.Red, new Vector3(0, 30, 60), Vector3.back);
			Carrier(TeamName.Blue, new Vector3(60, 30, -40), Vector3.forward);
			GameObject heart = Obj("Heart", null, new Vector3(0, 62, -20));
			heart.AddComponent<SphereCollider>().radius = 3;
			// Heart is internal to the game: added by its type's name, as the scene file names it.
			Component h = heart.AddComponent(typeof(Game).Assembly.GetType("Zalritor.Heart"));
			h.GetType().GetField("detonator").SetValue(h, Prefab("Detonator", null));
			GameObject cannon = Obj("Cannon", null, new Vector3(-6, 61, 100));
			Gun gun = cannon.AddComponent<Gun>();
			SetField(gun, "rotateObj", cannon);
			SetField(gun, "rotateObjAxis", Axis.Up);
			SetField(gun, "projectileObj", BulletPrefab());
			SetField(gun, "launchPosTF", Obj("Muzzle", cannon.transform, new Vector3(0, 0, 3)).transform);
			Obj("BotManager").AddComponent<BotManager>().maxSpawnCount = 2;
			Readout();
		}

		// A carrier 60 high, 100 long: its jet starts at "spawnPos" and is held on the "Runway" trigger along the deck.
		static void Carrier(TeamName team, Vector3 pos, Vector3 heading) {
			GameObject c = Obj("Carrier-" + team.ToString().ToLower(), null, pos);
			c.transform.rotation = Quaternion.LookRotation(heading);
			c.AddComponent<BoxCollider>().size = new Vector3(20, 60, 100);
			Obj("spawnPos", c.transform, new Vector3(0, 31, -45));
			GameObject runway = Obj("Runway", c.transform, new Vector3(0, 33, 0));
			TriggerBox(runway, new Vector3(20, 6, 100));
			AircraftCarrier ac = runway.AddComponent<AircraftCarrier>();
			ac.teamName = team;
			ac.runwaySnd = Clip("runway");
		}

		static void Readout() {
			Transform canvas = Obj("VehicleReadout").AddComponent<Canvas>().transform;
			VehicleReadout r = canvas.gameObject.AddComponent<VehicleReadout>();
			r.vehicle = Txt("Vehicle", canvas);
			r.fight = Txt("Fight", canvas);
		}
	}
}
