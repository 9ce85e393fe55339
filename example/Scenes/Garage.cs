using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zalritor;

namespace Example {
	// The "Garage" scene: the game, the garage panel (GarageUI, with MainMenu for the way on to the chosen map), the
	// upgrade grid (UpgradesUI: per stat a cost, a dots image and an UpgradeBtn pair), the driver (MTAvatar, its
	// picker drawn with OnGUI), the action tracking, and a readout of the levels and the driver's parts.
	public static partial class Scenes {
		// The upgrade stats in Game's order (Game.kSpeed ... Game.kTurboRecharge).
		public static string[] StatNames = { "Speed", "GunDamage", "GunRecharge", "Shield", "ShieldRecharge", "Turbo", "TurboRecharge" };

		static void RegisterGarage() {
			Host.RegisterScene("Garage", BuildGarage);
		}

		static void BuildGarage() {
			// Every scene has the settings; the copy from the Lobby is kept and this one goes.
			GameData data = GameDataObj();
			MainCamera(new Vector3(0, 1, -5));
			Obj("Game").AddComponent<Game>();
			Obj("EventSystem").AddComponent<EventSystem>();
			Obj("PlayerActionTracking").AddComponent<PlayerActionTracking>();
			MTAvatar driver = Obj("Driver").AddComponent<MTAvatar>();
			driver.allFabs = Prefab("AvatarParts", AvatarParts);

			Transform garage = Obj("Garage", Obj("Canvas").AddComponent<Canvas>().transform).transform;
			GarageUI ui = garage.gameObject.AddComponent<GarageUI>();
			MainMenu menu = garage.gameObject.AddComponent<MainMenu>();
			ui.loadingObj = Txt("Loading", garage, "Loading...").gameObject;
			ui.loadingObj.SetActive(false);
			Btn("ExitToLobby", garage, "Lobby").onClick.AddListener(ui.exitToLobby);
			Btn("Play", garage).onClick.AddListener(menu.loadChosenMap);

			ui.upgradesPanel = Obj("Upgrades", garage);
			UpgradesUI upgrades = ui.upgradesPanel.AddComponent<UpgradesUI>();
			SetField(upgrades, "totalBucks", Txt("Bucks", ui.upgradesPanel.transform));
			Transform costs = Obj("Costs", ui.upgradesPanel.transform).transform;
			Transform dots = Obj("Dots", ui.upgradesPanel.transform).transform;
			Transform plusMinus = Obj("PlusMinus", ui.upgradesPanel.transform).transform;
			foreach (string stat in StatNames) {
				Txt(stat, costs);
				Obj(stat, dots).AddComponent<Image>();
				Transform row = Obj(stat, plusMinus).transform;
				foreach (string sign in new[] { "Minus", "Plus" }) {
					GameObject b = Obj(stat + sign, row);
					b.AddComponent<Image>();
					b.AddComponent<UpgradeBtn>();
				}
			}
			SetField(upgrades, "costsPanel", costs.gameObject);
			SetField(upgrades, "dotsPanel", dots.gameObject);
			SetField(upgrades, "plusMinusPanel", plusMinus.gameObject);
			// One dots image per level, from none to the maximum, named after its level.
			SetField(upgrades, "dotsImgs", Enumerable.Range(0, data.settings.maxUpgradeLevelPerStat + 1).Select(i => {
				Sprite s = Sprite.Create(null, default, default);
				s.name = "" + i;
				return s;
			}).ToArray());

			GarageReadout readout = garage.gameObject.AddComponent<GarageReadout>();
			readout.levels = Txt("Levels", garage);
			readout.driver = Txt("DriverParts", garage);
		}

		// The driver's placeholder parts: per character a child per part model, and a material per part colour,
		// named as CharacterElementHolder names them.
		static void AvatarParts(GameObject parts) {
			CharacterElementHolder holder = new CharacterElementHolder();
			foreach (CharacterElement e in holder.content) {
				string[] words = e.name.Split('_');
				Transform character = parts.transform.Find(words[0]);
				if (!character) {
					// Hidden until the avatar chooses it.
					character = Obj(words[0], parts.transform).transform;
					character.gameObject.SetActive(false);
				}
				if (!character.Find(words[1])) {
					Obj(words[1], character).AddComponent<MeshRenderer>();
				}
			}
			parts.AddComponent<MaterialPack>().materials = holder.content.Select(e => new Material(Shader.Find("Standard")) { name = e.name }).ToArray();
		}

		// An inspector field that the script keeps private ([SerializeField]).
		static void SetField(object target, string field, object value) {
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
