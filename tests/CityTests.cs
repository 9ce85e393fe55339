using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zalritor;

namespace Tests {
	// The City map: the service door, the vending machine's soda, the train, pedestrians, the agents that follow the
	// camera and waypoints.
	public class CityTests : GameTest {
		// A guest makes a room on the City map and spawns at the red base, the train's stop, beside the door and the machine.
		PlayerEntity Enter() {
			Join("City", guest: true);
			Host.Run(30);
			return Game.s.client.curEntity;
		}

		static bool Sounds(string clip) => Host.FindAll<AudioSource>().Any(a => a.name == "One shot audio" && a.clip.name == clip);

		// A second E while the door still opens replaces that motion: the door ends open and says so.
		[Fact]
		public void DoorOpensAndClosesWithE() {
			Enter();
			Transform door = Object.FindObjectOfType<ServiceDoor>().transform;
			Assert.Equal("Press E to Open", Game.s.lastInformMsg);
			Host.Press("e");
			Host.Run(30);
			Assert.True(Sounds("doorOpen"));
			Host.Press("e");
			Assert.True(Host.RunUntil(() => door.localEulerAngles.y > 89.5f, 600));
			Assert.True(Host.RunUntil(() => Game.s.lastInformMsg == "Press E to Close", 30));
			Host.Run(10);
			Assert.Equal("Press E to Close", Game.s.lastInformMsg);
			Host.Press("e");
			Host.Step();
			Assert.True(Sounds("doorClose"));
			Assert.True(Host.RunUntil(() => door.localEulerAngles.y < 0.5f, 600));
			Assert.True(Host.RunUntil(() => Game.s.lastInformMsg == "Press E to Open", 30));
		}

		[Fact]
		public void SodaAppearsAtSpawnPosAndHeals() {
			PlayerEntity me = Enter();
			me.addHealth(-50, PlayerEntity.InjuryCause.None);
			Host.Press("e");
			Host.Run(30);
			Assert.True(Sounds("vend"));
			Host.Run(50);
			Assert.Null(Object.FindObjectOfType<HealthPickup>());
			Assert.True(Host.RunUntil(() => Object.FindObjectOfType<HealthPickup>(), 20));
			Assert.True(Vector3.Distance(GameObject.Find("SpawnPos").transform.position, Object.FindObjectOfType<HealthPickup>().transform.position) < 0.1f);
			Assert.True(Host.RunUntil(() => !Object.FindObjectOfType<HealthPickup>(), 120));
			Assert.Equal(75, me.health);
		}

		[Fact]
		public void TrainCarriesThePlayerUntilItLeaves() {
			PlayerEntity me = Enter();
			Transform train = GameObject.Find("Train").transform;
			Assert.True(Host.RunUntil(() => me.tf.parent == train, 1200));
			Assert.Equal(0.1f, train.GetComponent<AudioSource>().volume);
			Assert.True(Sounds("announcement"));
			float seat = me.tf.position.z - train.position.z;
			Host.Run(500);
			Assert.True(train.position.z - Base.red.spawnTF.position.z > 10);
			Assert.Equal(seat, me.tf.position.z - train.position.z, 2);
			me.tf.position += new Vector3(10, 0, 0);
			Host.Run(2);
			Assert.Null(me.tf.parent);
			Assert.Equal(1f, train.GetComponent<AudioSource>().volume);
		}

		// Each shows one of its models (the last one too) within 80 m of the camera and none beyond, and walks on the ground.
		[Fact]
		public void PedestriansWanderShownNearTheCamera() {
			Enter();
			var peds = Host.FindAll<Pedestrian>();
			var chosen = peds.Select(p => (GameObject)typeof(Pedestrian).GetField("childTypeObj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p));
			Assert.Contains("Kid", chosen.Select(m => m.name));
			Vector3[] before = peds.Select(p => p.transform.position).ToArray();
			Host.Run(120);
			Assert.Contains(peds, p => p.GetComponent<Animator>().GetBool("isWalking"));
			Assert.Contains(peds, p => p.transform.position != before[peds.IndexOf(p)]);
			Assert.All(peds, p => Assert.Equal(0, p.transform.position.y, 3));
			Vector3 cam = Camera.main.transform.position;
			Assert.All(peds.Where(p => Mathf.Abs(Vector3.Distance(p.transform.position, cam) - 80) > 10),
				p => Assert.Equal(Vector3.Distance(p.transform.position, cam) < 80, p.transform.Cast<Transform>().Count(m => m.gameObject.activeSelf) == 1));
		}

		// Woken by their park when the camera comes near, they come to the camera and, level with it, spread out by id.
		[Fact]
		public void FollowersWakeNearTheCameraAndSpreadOut() {
			Enter();
			var f = Host.FindAll<NavMeshController>().OrderBy(a => a.name).ToArray();
			Assert.True(Host.RunUntil(() => f.All(a => a.enabled), 120));
			Assert.Equal(4, WaypointManager.waypoints.Count);
			CarCam.s.enabled = false;
			Vector3 park = GameObject.Find("Park").transform.position;
			Transform cam = Camera.main.transform;
			cam.position = park + new Vector3(0, 1.7f, 0);
			cam.rotation = Quaternion.identity;
			Host.Run(1500);
			Vector3[] spread = { new Vector3(-4, 0, 3), new Vector3(4, 0, 6), new Vector3(-4, 0, 9) };
			Assert.All(f, (a, i) => Assert.True(Vector3.Distance(park + spread[i], a.transform.position) < 0.1f, a.name + " at " + a.transform.position));
		}
	}
}
