using UnityEngine;

namespace Example {
	// The scenes the game loads, built in code as Unity would load them from the scene files: each builder
	// creates the objects, adds the game's components and sets the fields the inspector would set.
	public static partial class Scenes {
		// The backend stand-in's address; GameData.settings.host is set to it.
		public static string BackendHost = "http://127.0.0.1";

		public static void RegisterAll(string backendHost) {
			BackendHost = backendHost;
			RegisterLobby();
			RegisterDemo();
			RegisterGarage();
			RegisterMaps();
			RegisterModes();
			RegisterCity();
			RegisterCraft();
			// Another player's game puts its car at its team's spawn, as the client's own game does, and sends that state.
			PhotonHost.RemoteSpawned = go => {
				Zalritor.PlayerEntity e = go.GetComponent<Zalritor.Player>()?.curEntity;
				if (e && e.homeBase) PhotonHost.Deliver(go.GetPhotonView(), e.homeBase.spawnTF.position, e.homeBase.spawnTF.rotation, Vector3.zero,
					Vector3.zero, Vector3.zero, 1f, 1f, 0f, false);
			};
		}

		// A plain object under a parent, at a local position.
		public static GameObject Obj(string name, Transform parent = null, Vector3 pos = default) {
			GameObject go = new GameObject(name);
			if (parent) {
				go.transform.SetParent(parent, false);
			}
			go.transform.localPosition = pos;
			return go;
		}

		// A solid box under a parent, at a local position.
		static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size) {
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
			go.name = name;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = pos;
			go.transform.localScale = size;
			return go;
		}

		// A trigger box of that size on an object.
		public static BoxCollider TriggerBox(GameObject go, Vector3 size) {
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			return box;
		}

		// A point as the readouts show it.
		public static string V(Vector3 v, string f = "0.#") => "(" + v.x.ToString(f) + ", " + v.y.ToString(f) + ", " + v.z.ToString(f) + ")";

		// A main camera, as every scene has one.
		public static Camera MainCamera(Vector3 pos) {
			GameObject go = Obj("Main Camera", null, pos);
			go.tag = "MainCamera";
			return go.AddComponent<Camera>();
		}
	}
}
