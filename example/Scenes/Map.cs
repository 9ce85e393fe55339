using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zalritor;

namespace Example {
	// The map scenes of settings.maps, built by one function: the game and its manager, the HUD, the results screen,
	// the pause, graphics and report panels, the chat, the two bases with their flags and fireworks, the ground.
	// A map variant is a small file that calls Map() with its own parameters and adds its objects.
	public static partial class Scenes {
		static void RegisterMaps() {
			Host.RegisterScene("Arena", () => Map(PlayMode.Arena, ArenaMode.CaptureTheFlag, false, typeof(GameManager), ArenaVehicles));
			RegisterCarrier();
		}

		// The game's settings, in every scene as in Unity (the first one is kept across scenes, later copies remove
		// themselves).
		static GameData GameDataObj() {
			GameData data = Obj("GameData").AddComponent<GameData>();
			data.settings.host = BackendHost;
			data.settings.maps = MapNames.Select(n => { MapInfo m = ScriptableObject.CreateInstance<MapInfo>(); m.name = n; return m; }).ToArray();
			data.settings.carPrefabs = CarPrefabs();
			data.settings.dmgTxtPrefab = DmgTxtPrefab();
			return data;
		}

		// A map scene: isSoccar is the global settings.isSoccarGame, set here for this map; manager is GameManager or
		// one of its subclasses (GameManagerRace). addObjects adds the variant's own objects.
		public static void Map(PlayMode playMode, ArenaMode arenaMode, bool isSoccar, Type manager, Action addObjects) {
			GameData data = GameDataObj();
			(GameData.s ? GameData.s : data).settings.isSoccarGame = isSoccar;
			Camera cam = MainCamera(new Vector3(0, 20, -40));
			cam.gameObject.AddComponent<AudioSource>();
			foreach (string t in new[] { "infoTxt", "infoTxtBottom" }) {
				GameObject txt = Obj(t, cam.transform, new Vector3(0, t == "infoTxt" ? 1 : -1, 5));
				txt.AddComponent<MeshRenderer>();
				txt.AddComponent<TextMesh>();
			}
			foreach (string team in new[] { "red", "blue" }) {
				Obj("carryFlag-" + team, cam.transform, new Vector3(0, -1, 2)).SetActive(false);
			}

			GameObject go = Obj("Game");
			Game game = go.AddComponent<Game>();
			game.isPlayLevel = true;
			game.assignPlayMode = playMode;
			game.assignArenaMode = arenaMode;
			go.AddComponent<PhotonView>();
			GameManager gm = (GameManager)go.AddComponent(manager);
			gm.playerPrefab = PlayerPrefab();
			go.AddComponent<Optimizer>();
			go.AddComponent<GameAudio>();
			go.AddComponent<HackOffSpeed>();
			go.AddComponent<GameEditor>();
			if (playMode == PlayMode.Defend) {
				Obj("GameManagerDefend").AddComponent<GameManagerDefend>();
			}
			Obj("EventSystem").AddComponent<EventSystem>();

			Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(400, 1, 400));
			Obj("FlagManager").AddComponent<FlagManager>();
			if (arenaMode == ArenaMode.CaptureTheFlag) {
				Transform spawns = Obj("FlagSpawns").transform;
				for (int i = 0; i < 3; i++) {
					Obj("FlagSpawn" + i, spawns, new Vector3(i * 40 - 40, 0, 0));
				}
			}
			BaseTeam(TeamName.Red, new Vector3(0, 0, 40));
			BaseTeam(TeamName.Blue, new Vector3(0, 0, -40));
			// A beacon seen only from near by.
			GameObject tower = Obj("Tower", null, new Vector3(60, 0, 0));
			Obj("Beacon", tower.transform, new Vector3(0, 10, 0));
			DisableDist dd = tower.AddComponent<DisableDist>();
			dd.objs = new[] { tower.transform.GetChild(0).gameObject };
			dd.MaxDist = 150;

			Transform canvas = Obj("CanvasGame").AddComponent<Canvas>().transform;
			Hud(canvas, playMode);
			Results(canvas);
			PauseMenu(canvas);
			GameChat(canvas);
			addObjects();
		}

		// "BaseTeam-red"/"-blue": the Base with its spawn point, the fireworks of a win and the team's flag.
		static void BaseTeam(TeamName team, Vector3 pos) {
			string name = team.ToString().ToLower();
			GameObject b = Obj("BaseTeam-" + name, null, pos);
			Base bs = b.AddComponent<Base>();
			bs.teamName = team;
			bs.spawnTF = Obj("Spawn", b.transform, new Vector3(0, 1, 0)).transform;
			bs.spawnTF.rotation = Quaternion.LookRotation(-pos);
			GameObject fireworks = Obj("Fireworks", b.transform, new Vector3(0, 10, 0));
			fireworks.AddComponent<FinishBox>();
			Obj("Sparks", fireworks.transform).SetActive(false);
			GameObject flag = Obj("flag-" + name, b.transform, new Vector3(10, 0, 0));
			flag.AddComponent<BoxCollider>().isTrigger = true;
			Flag f = flag.AddComponent<Flag>();
			f.teamName = team;
			f.icon = Obj("Icon", flag.transform, new Vector3(0, 5, 0));
			Obj("Trail", flag.transform);
			MeshRenderer cloth = Obj("Cloth", flag.transform, new Vector3(0, 3, 0)).AddComponent<MeshRenderer>();
			cloth.sharedMaterial = new Material(Shader.Find("Standard"));
			SetField(f, "clothRenderer", cloth);
		}

		// The round's HUD (CanvasGame), the instructions, the state-exclusive objects and the console (Admin).
		static void Hud(Transform canvas, PlayMode playMode) {
			// Defend has its own HUD (CanvasDefender, filled by its map variant).
			CanvasGame hud = (CanvasGame)canvas.gameObject.AddComponent(playMode == PlayMode.Defend ? typeof(CanvasDefender) : typeof(CanvasGame));
			hud.txtClock = Txt("Clock", canvas);
			SetField(hud.txtClock.gameObject.AddComponent<GameStateExclusiveObj>(), "includeStates", new[] { GameState.Battle, GameState.Racing }.ToList());
			hud.tInfoCenter = Txt("InfoCenter", canvas);
			hud.tXPmsg = Txt("XPmsg", canvas);
			hud.centeredReticle = Obj("Reticle", canvas);
			hud.panelMoreGames = Obj("MoreGames", canvas);
			hud.panelMoreGames.SetActive(false);
			hud.carDash = Obj("CarDash", canvas);
			hud.healthBar = Obj("HealthBar", canvas);
			hud.panelTeamInfo = Obj("TeamInfo", canvas);
			Txt("RedLabel", hud.panelTeamInfo.transform, "RED");
			hud.txtTeamRed = Txt("TeamRed", hud.panelTeamInfo.transform);
			Txt("BlueLabel", hud.panelTeamInfo.transform, "BLUE");
			hud.txtTeamBlue = Txt("TeamBlue", hud.panelTeamInfo.transform);
			hud.panelChooseTeam = Obj("ChooseTeam", canvas);
			Txt("ChooseTeamTitle", hud.panelChooseTeam.transform, "Choose your team");
			hud.btnTeamRed = Btn("Red", hud.panelChooseTeam.transform, "Red Team");
			hud.btnTeamBlue = Btn("Blue", hud.panelChooseTeam.transform, "Blue Team");
			hud.panelChooseTeam.SetActive(false);
			Txt("Instructions", canvas, "W/S drive, A/D steer, mouse aims and shoots; Enter chats, Esc pauses").gameObject.AddComponent<InstructionsPanel>();
			Admin admin = Obj("Admin", canvas).AddComponent<Admin>();
			admin.console = Obj("Console", admin.transform);
			admin.consoleTxt = Txt("ConsoleText", admin.console.transform);
			admin.console.SetActive(false);
		}

		static void Results(Transform canvas) {
			ResultsScreen rs = Obj("Results", canvas).AddComponent<ResultsScreen>();
			rs.mainPanel = Obj("ResultsPanel", rs.transform);
			rs.resultsMsgTxt = Txt("ResultsMsg", rs.mainPanel.transform);
			rs.playerResultsParentTF = Obj("ResultRows", rs.mainPanel.transform).transform;
			rs.countdownTxt = Txt("NextRound", rs.mainPanel.transform);
			rs.playerResultPrefab = ResultRowPrefab();
			rs.mainPanel.SetActive(false);
		}

		// The pause menu with its player info, the graphics options (GraphicsPanel) and the report page (ReportPanel).
		static void PauseMenu(Transform canvas) {
			GameObject go = Obj("PauseMenu", canvas);
			PauseMenuPanel pm = go.AddComponent<PauseMenuPanel>();
			pm.btnsPanel = Obj("PauseButtons", go.transform);
			pm.btnContinue = Btn("Continue", pm.btnsPanel.transform);
			pm.btnGraphics = Btn("Graphics", pm.btnsPanel.transform);
			pm.btnSwitchTeam = Btn("SwitchTeam", pm.btnsPanel.transform, "Switch Team");
			pm.btnSelfDestruct = Btn("SelfDestruct", pm.btnsPanel.transform, "Self Destruct");
			pm.btnSteeringInvert = Btn("Steering", pm.btnsPanel.transform);
			pm.btnLobby = Btn("BackToLobby", pm.btnsPanel.transform, "Back to Lobby");
			pm.btnReport = Btn("ReportPlayer", pm.btnsPanel.transform, "Report a Player");
			pm.btnsPanel.SetActive(false);
			pm.playerInfoPanel = Obj("PausePlayerInfo", go.transform);
			pm.tLevel = Txt("Level", pm.playerInfoPanel.transform);
			pm.tXP = Txt("XP", pm.playerInfoPanel.transform);
			pm.tNeed = Txt("Need", pm.playerInfoPanel.transform);
			pm.slider_XP = Obj("XPBar", pm.playerInfoPanel.transform).AddComponent<Slider>();
			pm.playerInfoPanel.SetActive(false);

			GraphicsPanel gp = go.GetComponent<GraphicsPanel>();
			gp.panel = Obj("GraphicsOptions", go.transform);
			gp.toggleBtnsContainer = Obj("Toggles", gp.panel.transform).transform;
			foreach (string option in new[] { "Shadows", "Trees", "Details", "Reflections", "HD Water", "Ripples" }) {
				Txt("Val", Btn(option, gp.toggleBtnsContainer).transform);
			}
			gp.btnContinue = Btn("GraphicsDone", gp.panel.transform, "Done");
			gp.panel.SetActive(false);

			ReportPanel rp = go.AddComponent<ReportPanel>();
			rp.panel = Obj("ReportOptions", go.transform);
			rp.rowsTF = Obj("ReportRows", rp.panel.transform).transform;
			rp.rowPrefab = ReportRowPrefab();
			rp.btnClose = Btn("ReportDone", rp.panel.transform, "Done");
			rp.panel.SetActive(false);
		}

		// The room's chat (mgChat): Enter opens the field, Enter again sends.
		static void GameChat(Transform canvas) {
			mgChat chat = Obj("GameChat", canvas).AddComponent<mgChat>();
			chat.chatText = Txt("ChatText", chat.transform);
			chat.scrollRect = chat.gameObject.AddComponent<ScrollRect>();
			chat.scrollRect.verticalScrollbar = Obj("ChatScrollbar", chat.transform).AddComponent<Scrollbar>();
			chat.inputField = Field("ChatField", chat.transform);
		}
	}
}
