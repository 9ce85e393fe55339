using System.Collections.Generic;
using UnityEngine;
using Zalritor;

namespace Example {
	// "City": the shared map with the city's props. At the red spawn, which is also the train's stop, a service door and a
	// vending machine stand beside the track; pedestrians wander the streets, agents that follow the camera wait in a
	// park that wakes them when the camera comes near (DisableDist), waypoints, a ticket machine and scattered trees.
	// CityReadout shows what they do.
	public static partial class Scenes {
		static void RegisterCity() {
			Host.RegisterScene("City", () => Map(PlayMode.Arena, ArenaMode.TeamDeathMatch, false, typeof(GameManager), City));
		}

		static void City() {
			// The streets reach past where pedestrians wander: 200 from the centre, and up to 100 further.
			Box("Streets", null, new Vector3(0, -0.5f, 0), new Vector3(700, 1, 700));
			Vector3 stop = GameObject.Find("BaseTeam-red").transform.position;

			ServiceDoor door = Box("ServiceDoor", null, stop + new Vector3(2.5f, 1.5f, 0), new Vector3(0.2f, 3, 2)).AddComponent<ServiceDoor>();
			door.openSound = Clip("doorOpen");
			door.closeSound = Clip("doorClose");

			GameObject vm = Obj("VendingMachine", null, stop + new Vector3(-3, 1, 0));
			TriggerBox(vm, new Vector3(6, 3, 4)).center = new Vector3(2.5f, 0, 0);
			Box("Body", vm.transform, Vector3.zero, new Vector3(1, 2, 1));
			Obj("SpawnPos", vm.transform, new Vector3(3, 2, 0));
			VendingMachine machine = vm.AddComponent<VendingMachine>();
			machine.vendingMachine = Clip("vend");
			machine.sodaPrefab = Prefab("Soda", s => {
				s.AddComponent<Rigidbody>();
				s.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);
				s.AddComponent<HealthPickup>();
				Obj("Can", s.transform).AddComponent<SphereCollider>().isTrigger = true;
			});

			// The carriage waits at the far station first, then runs to the stop and back.
			GameObject train = Obj("Train", null, stop + new Vector3(0, 1.5f, 80));
			TriggerBox(train, new Vector3(3, 3, 8));
			Train_PA pa = train.AddComponent<Train_PA>();
			pa.announcement = Clip("announcement", 5);
			pa.ambient = train.AddComponent<AudioSource>();
			pa.ambient.clip = Clip("ambient", 10);
			pa.ambient.loop = true;
			TrainRun run = train.AddComponent<TrainRun>();
			run.stations = new[] { stop + new Vector3(0, 1.5f, 0), train.transform.position };
			Obj("LeftDoor", train.transform, new Vector3(-1.5f, 0, 0)).AddComponent<LeftDoor>();
			Obj("RightDoor", train.transform, new Vector3(1.5f, 0, 0)).AddComponent<RightDoor>();
			TicketMachine tm = Box("TicketMachine", null, stop + new Vector3(-3, 1, 5), new Vector3(1, 2, 1)).AddComponent<TicketMachine>();
			tm.ticketing = Clip("ticketing");

			for (int i = 0; i < 8; i++) {
				GameObject p = Obj("Pedestrian" + i, null, new Vector3(i * 10 - 35, 0, 60));
				foreach (string model in new[] { "Man", "Woman", "Kid" }) {
					Obj(model, p.transform).SetActive(false);
				}
				p.AddComponent<Pedestrian>();
			}

			GameObject park = Obj("Park", null, stop + new Vector3(20, 0, 30));
			DisableDist dd = park.AddComponent<DisableDist>();
			dd.MaxDist = 70;
			List<MonoBehaviour> followers = new List<MonoBehaviour>();
			for (int i = 0; i < 3; i++) {
				followers.Add(Obj("Follower" + i, park.transform, new Vector3(i * 2, 0, 0)).AddComponent<NavMeshController>());
			}
			dd.components = followers.ToArray();

			Transform wm = Obj("Waypoints").AddComponent<WaypointManager>().transform;
			List<Waypoint> ways = new List<Waypoint>();
			foreach (Vector3 corner in new[] { new Vector3(-50, 0, 50), new Vector3(50, 0, 50), new Vector3(50, 0, -50), new Vector3(-50, 0, -50) }) {
				ways.Add(Obj("Waypoint", wm, corner).AddComponent<Waypoint>());
			}
			for (int i = 0; i < 4; i++) {
				ways[i].connectionPoints = new List<Waypoint> { ways[(i + 1) % 4], ways[(i + 3) % 4] };
			}

			TerrainRand trees = Obj("Trees").AddComponent<TerrainRand>();
			trees.prefab = Prefab("Tree", null);
			trees.randomRotationY = 360;

			Transform canvas = GameObject.Find("CanvasGame").transform;
			CityReadout r = canvas.gameObject.AddComponent<CityReadout>();
			r.door = Txt("CityDoor", canvas);
			r.soda = Txt("CitySoda", canvas);
			r.train = Txt("CityTrain", canvas);
			r.people = Txt("CityPeople", canvas);
			r.agents = Txt("CityAgents", canvas);
			r.data = Txt("CityData", canvas);
		}
	}

	// The train's animation (a clip in Unity, the engine's part): it waits at a station, then runs to the next.
	public class TrainRun : MonoBehaviour {
		public Vector3[] stations;
		public float speed = 10, wait = 6;
		int next;
		float waited;

		void Update() {
			if ((waited += Time.deltaTime) < wait) {
				return;
			}
			transform.position = Vector3.MoveTowards(transform.position, stations[next], speed * Time.deltaTime);
			if (transform.position == stations[next]) {
				next = (next + 1) % stations.Length;
				waited = 0;
			}
		}
	}
}
