using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Example {
	// The prefabs the game instantiates by name or from its settings, registered once (Host.Reset clears them).
	public static partial class Scenes {
		static GameObject Prefab(string name, System.Action<GameObject> build) {
			return Host.GetPrefab(name) ?? Host.Prefab(name, build);
		}

		// The network player GameManager instantiates by playerPrefab.name: mgNetPlayer (with its RecPlayer and
		// Player), its PhotonView, the speed watch and the Driver that takes pickup cars; Player.init adds the chosen car
		// from settings.carPrefabs.
		public static GameObject PlayerPrefab() {
			return Prefab("NetPlayer", p => {
				p.AddComponent<PhotonView>();
				p.AddComponent<mgNetPlayer>();
				p.AddComponent<HackOff>();
				p.AddComponent<Driver>();
			});
		}

		// The cars of settings.carPrefabs (car 0 is the garage's default; without a garage blue drives car 1 and red
		// car 2), each built by CarParts.
		public static GameObject[] CarPrefabs() {
			return new[] { "Car", "Buggy", "Truck" }.Select(n => Prefab(n, car => CarParts(car, BulletPrefab()))).ToArray();
		}

		// The floating damage number (settings.dmgTxtPrefab).
		public static GameObject DmgTxtPrefab() {
			return Prefab("DmgTxt", t => {
				t.AddComponent<MeshRenderer>();
				t.AddComponent<TextMesh>();
			});
		}

		// A row of the results screen: the names GameManager.showResults fills.
		static GameObject ResultRowPrefab() {
			return Prefab("ResultRow", r => {
				Row(r, false, "Text_Rank", "Text_Name", "Text_Flags", "Text_Goals", "Text_Kills", "Text_XP", "Text_XPTotal", "Text_Level");
				Obj("Image_Flag", r.transform).AddComponent<Image>();
			});
		}

		// A row of the report panel: the player's name and its two buttons.
		static GameObject ReportRowPrefab() {
			return Prefab("ReportRow", r => {
				Txt("Name", r.transform);
				Btn("Report", r.transform);
				Btn("Analyze", r.transform);
			});
		}
	}
}
