using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalritor;

namespace Tests {
	// The vehicle maps, joined from the lobby (through the garage) as Ann; other players are simulated by PhotonHost.
	public abstract class VehicleTest : GameTest {
		protected static bool Sent(string method, params object[] args) =>
			PhotonHost.SentRPCs.Any(r => r.method == method && r.args.Take(args.Length).SequenceEqual(args));

		// The mouse on the pixel where the main camera shows a point.
		protected static void Aim(Vector3 world) {
			Vector3 l = Camera.main.transform.InverseTransformPoint(world);
			float tan = (float)Math.Tan(Math.PI / 6);
			Host.SetMouse((l.x / l.z / (tan * Screen.width / Screen.height) + 1) * Screen.width / 2, (l.y / l.z / tan + 1) * Screen.height / 2);
		}

		protected static bool Played(Component c, string clip) => c.GetComponents<AudioSource>().Any(a => a.lastOneShot && a.lastOneShot.name == clip);
	}

	public class VehicleTests : VehicleTest {
		// W/S throttle, A/D steer and Left Shift turbo drive the car on its wheels; the engine sound follows the speed.
		[Fact]
		public void HeldKeysDriveTheCar() {
			mgCar car = Join("Arena").drivingCar;
			Host.Run(10);
			Vector3 start = car.tf.position;
			Assert.Equal(4, car.wheelsOnGround);
			Assert.All(car.GetComponentsInChildren<RayWheel>(), w => Assert.Equal(0.4f, w.transform.position.y, 2));
			Host.Hold("w");
			Host.Run(60);
			Assert.True(start.z - car.tf.position.z > 10 && car.curVelMag > 10);
			AudioSource[] engine = car.GetComponents<AudioSource>().Where(a => a.clip && (a.clip.name == "idle" || a.clip.name == "revs")).ToArray();
			Assert.True(engine.All(a => a.isPlaying && a.pitch > 0.6f) && engine[1].volume > engine[0].volume);
			Host.Hold("d");
			Host.Run(30);
			Assert.InRange(car.tf.eulerAngles.y, 190, 300);
			Host.Release("d");
			Host.Hold("left shift");
			Host.Run(30);
			Assert.True(car.turboActive && car.turboJuice < 90);
			Assert.True(Played(car, "snd_Turbo"));
			Host.Run(300);
			Assert.True(!car.turboActive && car.turboJuice < 5);
		}

		// A tilted car in the air has its centre of mass lowered and its roll damped; its landing crashes and throws sparks.
		[Fact]
		public void ALandingCrashes() {
			mgCar car = Join("Arena").drivingCar;
			Host.Run(10);
			car.tf.position += Vector3.up * 5;
			car.tf.rotation = Quaternion.Euler(0, 180, 20);
			car.rb.angularVelocity = car.tf.forward * 2;
			Host.Run(10);
			Assert.True(car.rb.centerOfMass.y < -0.6f && car.rb.angularVelocity.magnitude < 1.5f);
			Host.Run(30);
			Assert.True(Played(car, "crashSnd9"));
			Assert.Contains(Host.FindAll<GameObject>(), g => g.name == "Sparks(Clone)");
		}

		// This client's car is written to the others; another player's car takes what its owner wrote.
		[Fact]
		public void CarsStateReachesOtherPlayers() {
			Player me = Join("Arena");
			Player bob = Remote("Bob", "blue");
			Host.Hold("w");
			Host.Run(20);
			object[] sent = PhotonHost.LastSerialized(me.netPlayer.photonView);
			Assert.Equal(new object[] { 1f, 30f, 0f, false }, sent.Skip(5));
			PhotonHost.Deliver(bob.netPlayer.photonView, new Vector3(0, 0.5f, -90), Quaternion.identity, Vector3.zero, Vector3.forward * 10,
				Vector3.zero, 1f, 30f, -1f, true);
			Host.Run(2);
			Assert.True(bob.drivingCar.steer == -1 && bob.drivingCar.turboActive && bob.drivingCar.tf.position.z > -95);
		}

		// E takes the pickup car beside the spawn through the master (this client) and leaves it for the own car; the camera
		// follows the car driven, so a shot at the screen's centre flies ahead of the pickup, not into the own car. Another
		// player's request to the master gets it the other one; a third player's requests to enter or leave that one are refused.
		[Fact]
		public void PickupCarsAreTakenThroughTheMaster() {
			Player me = Join("Arena");
			mgCar truck = me.drivingCar;
			Assert.Equal(new[] { 1, 2 }, CarManager.s.cars.Select(c => c.netID));
			mgCar pickup = (mgCar)CarManager.s.cars[0];
			bool LooksAt(mgCar car) => Vector3.Angle(Camera.main.transform.forward, car.tf.position - Camera.main.transform.position) < 1;
			Host.Press("e");
			Host.Step();
			Assert.True(me.drivingCar == pickup && pickup.player == me && !truck.hasPlayer);
			Assert.Equal("1", PhotonNetwork.player.CustomProperties["drivingCarID"]);
			Assert.True(Sent("RPCmasterInsertPlayer", 1, me.photonID));
			Host.Hold("w");
			Host.Run(40);
			Host.Release("w");
			Host.Click(960, 540);
			Host.Run(30);
			Assert.True(LooksAt(pickup) && truck.health == 100);
			Host.Press("e");
			Host.Step();
			Assert.True(me.drivingCar == truck && !pickup.hasPlayer && Sent("RPCmasterExitPlayer", 1, me.photonID, false) && LooksAt(truck));
			Player bob = Remote("Bob", "blue");
			From(bob, "RPCenterCar", 2, bob.photonID);
			Assert.True(CarManager.s.cars[1].player == bob && Sent("RPCmasterInsertPlayer", 2, bob.photonID));
			Player cat = Remote("Cat", "blue");
			From(cat, "RPCenterCar", 2, cat.photonID);
			From(cat, "RPCexitCar", 2, cat.photonID, false);
			Assert.True(CarManager.s.cars[1].player == bob && !Sent("RPCmasterInsertPlayer", 2, cat.photonID) && !Sent("RPCmasterExitPlayer", 2, cat.photonID));
		}

		// The jet is held on its carrier's runway, then flies off with its take-off sound: the throttle climbs it (the gear
		// goes up above 50), D turns it, and without throttle it comes down (the gear down below 40) and lands on its wheels.
		[Fact]
		public void JetLaunchesFromItsCarrierAndFlies() {
			mgCar jet = Join("Carrier").drivingCar;
			Transform spawn = GameObject.Find("Carrier-red").transform.Find("spawnPos");
			Animator gear = jet.GetComponentInChildren<Animator>();
			Assert.Equal(spawn.position, jet.tf.position);
			Assert.True(Played(jet, "runway"));
			Host.Hold("w");
			Host.Hold("d");
			Host.Run(60);
			Assert.True(jet.jetParams.isOnRunway && jet.tf.rotation == spawn.rotation);
			Assert.True(jet.GetComponentInChildren<TrailRenderer>().widthMultiplier > 1 && jet.GetComponentInChildren<ParticleSystem>().emissionRate > 5);
			Host.Release("d");
			Assert.True(Host.RunUntil(() => !jet.jetParams.isOnRunway, 300));
			Host.Step();
			Assert.True(Played(jet, "takeoffClip"));
			Assert.True(Host.RunUntil(() => gear.GetInteger("GearState") == -1, 60));
			Assert.True(Host.RunUntil(() => jet.tf.position.y > 75, 300));
			Host.Hold("d");
			Host.Run(120);
			Assert.InRange(jet.tf.eulerAngles.y, 240, 300);
			Assert.True(jet.tf.position.x < -20 && gear.GetInteger("GearState") == -1);
			Host.Release("d");
			Host.Release("w");
			Assert.True(Host.RunUntil(() => gear.GetInteger("GearState") == 1, 900) && jet.altitude < 40 && jet.wheelsOnGround == 0);
			Assert.True(Host.RunUntil(() => jet.wheelsOnGround == 4, 300) && jet.altitude < 2);
		}

		// A car driven into the lake splashes, slows and sinks no deeper than maxDepth; a bullet shot into it splashes.
		[Fact]
		public void TheLakeSlowsACarAndSplashesBullets() {
			Player me = Join("Arena");
			Host.Press("e");
			Host.Step();
			mgCar pickup = me.drivingCar;
			Host.Hold("w");
			Assert.True(Host.RunUntil(() => pickup.isInLake, 300));
			Host.Step();
			Assert.True(Played(pickup, "snd_Splash"));
			Host.Run(60);
			Assert.True(pickup.curVelMag < 12);
			Assert.Equal(0.8f, pickup.underwaterDepth, 1);
			Aim(pickup.tf.position + pickup.tf.forward * 8 - Vector3.up * 0.5f);
			Host.Press(KeyCode.Mouse0);
			Host.Run(5);
			Assert.Contains(Host.FindAll<GameObject>(), g => g.name == "Splash(Clone)");
			// Back in the own car, the lake takes the car the client drives: the own car beside the pickup is in it, and
			// the pickup, taken again, leaves it.
			Host.Press("e");
			Host.Step();
			mgCar truck = me.drivingCar;
			truck.tf.position = pickup.tf.position + pickup.tf.right * 4;
			Host.Run(2);
			Assert.True(truck.isInLake);
			Host.Press("e");
			Host.Step();
			pickup.tf.position = new Vector3(-5, 0.6f, 20);
			Host.Run(2);
			Assert.True(me.drivingCar == pickup && !pickup.isInLake && truck.isInLake);
		}

		// Another player's car in the lake leaves this client's car dry.
		[Fact]
		public void AnotherCarInTheLakeLeavesTheClientsDry() {
			Player me = Join("Arena");
			Player bob = Remote("Bob", "blue");
			Vector3 lake = GameObject.Find("Lake").transform.position;
			PhotonHost.Deliver(bob.netPlayer.photonView, lake, Quaternion.identity, Vector3.zero, Vector3.zero, Vector3.zero, 0f, 0f, 0f, false);
			Host.Run(5);
			Assert.True(Vector3.Distance(bob.drivingCar.tf.position, lake) < 2 && !me.drivingCar.isInLake);
		}
	}
}
