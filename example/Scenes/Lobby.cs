/*
 * Builds the "Lobby" scene in code and provides helpers that fake other players' rooms and players
 * over PhotonHost. BuildLobby creates the settings, camera and game components, then a canvas that
 * LobbyPanels, LoginPanel, LobbyChat and WrongVersion fill. Each of those four creates child
 * objects and assigns them to one UI component's fields. The Txt, Btn, Field and Row helpers are
 * shared with the map builders. RemotePlayer reads GameManager.s, so it only works once a map
 * scene with a GameManager has been built.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Zalritor;
using Zalritor.UI.LinksWebGL;

namespace Example {
	// The "Lobby" scene: settings, the game, the PHP login, and the canvas with the login panel, the lobby
	// panels, the lobby chat and the wrong-version panel.
	public static partial class Scenes {
		// The map scenes the game can load, one MapInfo each (their builders are in Map.cs and its variants).
		public static string[] MapNames = { "Arena", "Soccar", "Race", "Defend", "Craft", "City", "Carrier" };

		static void RegisterLobby() {
			// BuildLobby is handed over as a delegate, not called here, so nothing is created
			// until the scene is built.
			Host.RegisterScene("Lobby", BuildLobby);
		}

		static void BuildLobby() {
			// Creates the settings object with one MapInfo per MapNames entry, plus the car and
			// damage-text prefabs.
			GameDataObj();
			MainCamera(new Vector3(0, 1, -10));
			// The hover cursor is a blank 32x32 texture named "CursorHover".
			Obj("Game").AddComponent<Game>().cursorHover = new Texture2D(32, 32) { name = "CursorHover" };
			Obj("EventSystem").AddComponent<EventSystem>();
			Obj("phpLogin").AddComponent<phpLogin>();
			Obj("PlayerActionTracking").AddComponent<PlayerActionTracking>();
			Obj("RewardAd").AddComponent<RewardAd>();
			Obj("CrazyLobbyAd").AddComponent<CrazyLobbyAd>();
			// The sponsor's 3D logo button, in the middle of the view (mouse 960 540).
			Box("SponsorLink", null, new Vector3(0, 1, 0), Vector3.one).AddComponent(typeof(Game).Assembly.GetType("Zalritor.BtnSponsorLink")); // an internal class
			// All four panel builders parent their objects under this canvas; their call order
			// sets sibling order, and later siblings draw on top.
			Transform canvas = Obj("Canvas").AddComponent<Canvas>().transform;
			LobbyPanels(canvas);
			LoginPanel(canvas);
			LobbyChat(canvas);
			WrongVersion(canvas);
		}

		// A room of other players as their GameManager lists and keeps it (with the goals and the ball's toucher on the
		// Soccar map), in battle, with no level cap; its players are on red and blue in turn, each with its network player.
		public static Room RemoteRoom(string name, string map, params string[] nicknames) {
			// netVersion falls back to 0 when the map has no MapInfo. For nicknames "a" and "b",
			// roomNicknames becomes "a  [0],b  [0],".
			var props = new Hashtable { { "levelName", map }, { "netVersion", GameData.s.getMapInfo(map)?.GetNetVersion() ?? 0 },
				{ "curGameState", (int)GameState.Battle }, { "maxLevel", -1 }, { "roomNicknames", string.Concat(nicknames.Select(n => n + "  [0],")) } };
			// Taken before the team and round keys are added, so only these five keys are listed
			// as lobby properties.
			string[] lobbyProps = props.Keys.Cast<string>().ToArray();
			// Adds, for example, redKills, redFlags and flagOwner_red, each starting at zero or
			// empty.
			foreach (string team in new[] { "red", "blue" }) {
				props.Add(team + "Kills", 0);
				props.Add(team + "Flags", 0);
				props.Add("flagOwner_" + team, "");
			}
			// Stored as a double, so the room starts with a full round's time left.
			props.Add("curTimeLeft", (double)GameData.s.settings.totalTimePerRound);
			// Only Soccar rooms carry goal counters and the ball toucher.
			if (map == "Soccar") {
				props.Add("redGoals", 0);
				props.Add("blueGoals", 0);
				props.Add("SoccarBallToucher", 0);
			}
			// Carrier rooms use the "JetPlayer" prefab. Players alternate by index: 0 red, 1 blue,
			// 2 red.
			return PhotonHost.AddRemoteRoom(name, GameData.s.settings.maxPlayersPerRoom, props, lobbyProps, map == "Carrier" ? "JetPlayer" : "NetPlayer",
				nicknames.Select((n, i) => (n, PlayerProps(n, i % 2 == 0 ? "red" : "blue"))).ToArray());
		}

		// Another player's properties as its GameManager.startClient sets them: no upgrades, car 1, a random driver.
		public static Hashtable PlayerProps(string nickname, string team, int xp = 0) {
			// Every stat is stored as a string, so xp 250 becomes "250". login is the lowercased
			// nickname, and a team of "Red" is stored as "red".
			return new Hashtable { { "teamName", team.ToLower() }, { "xpEarned", "0" }, { "killsWon", "0" }, { "goalsWon", "0" },
				{ "flagsWon", "0" }, { "xp", "" + xp }, { "login", nickname.ToLower() }, { "nickname", nickname },
				{ "upgrades", "0.0.0.0.0.0.0." }, { "drivingCarID", "0" }, { "chosenCarNum", "1" }, { "isBot", "0" },
				{ "avatarConfig", MTAvatar.getRndAvatarConfig() } };
		}

		// Another player joins this client's room on a team and instantiates its network player.
		public static Player RemotePlayer(string nickname, string team, int xp = 0) {
			// Instantiates by the name of GameManager.s.playerPrefab, so the prefab must be
			// registered under that name.
			PhotonPlayer p = PhotonHost.AddRemotePlayer(nickname, PlayerProps(nickname, team, xp));
			return PhotonHost.InstantiateRemote(p, GameManager.s.playerPrefab.name, Vector3.zero, Quaternion.identity).GetComponent<Player>();
		}

		static void LobbyPanels(Transform canvas) {
			Transform lobby = Obj("Lobby", canvas).transform;
			// The fields of SplashUI are assigned below; MainMenu shares the same object.
			SplashUI ui = lobby.gameObject.AddComponent<SplashUI>();
			lobby.gameObject.AddComponent<MainMenu>();
			ui.tVersion = Txt("Version", lobby);
			ui.bQuit = Btn("Quit", lobby);
			ui.bFullscreen = Btn("Fullscreen", lobby);
			ui.ResolutionD = Obj("Resolution", lobby).AddComponent<Dropdown>();
			ui.tLobbyNicknames = Txt("LobbyNicknames", lobby);
			ui.loadingObj = Txt("Loading", lobby, "Loading...").gameObject;
			// The loading text is hidden until something shows it.
			ui.loadingObj.SetActive(false);

			Transform info = Obj("PlayerInfo", lobby).transform;
			ui.panel_PlayerInfo = info.gameObject;
			ui.tNickname = Txt("Nickname", info);
			ui.tLevel = Txt("Level", info);
			ui.tXP = Txt("XP", info);
			ui.tNeed = Txt("Need", info);
			ui.tRank = Txt("Rank", info);
			ui.bBack = Btn("Back", info, "Log out");
			ui.slider_XP = Obj("XPBar", info).AddComponent<Slider>();
			ui.bEditNickname = Btn("EditNickname", info);
			InputField newNickname = Field("NewNickname", info);
			ui.inputField_NewNickname = newNickname.gameObject;
			// The edit button swaps itself for the nickname field.
			ui.bEditNickname.onClick.AddListener(() => { newNickname.gameObject.SetActive(true); ui.bEditNickname.gameObject.SetActive(false); });
			// Both listeners ignore the field's string argument.
			newNickname.onValueChanged.AddListener(_ => ui.newNicknameFieldOnChange());
			newNickname.onEndEdit.AddListener(_ => ui.submitNickname());
			DailyOffer(lobby);

			Transform tabs = Obj("Tabs", lobby).transform;
			ui.panel_Tabs = tabs.gameObject;
			ui.bLobby = Btn("Lobby", tabs);
			ui.bFind = Btn("Find", tabs);
			ui.bLeaders = Btn("Leaders", tabs);
			ui.bNews = Btn("News", tabs);
			// tabTextColor holds the Lobby tab's own label.
			ui.tabTextColor = ui.bLobby.GetComponentInChildren<Text>();

			ui.panel_RoomListing = Obj("PanelRooms", lobby);
			ui.roomBtnsParentTF = Obj("Rooms", ui.panel_RoomListing.transform).transform;
			ui.playersRoomsTxt = Txt("PlayersRooms", ui.panel_RoomListing.transform);
			// Room rows get a Button so they can be clicked; leader rows are built without one and
			// get a flag image instead.
			ui.roomBtnPrefab = Prefab("RoomBtn", b => Row(b, true, "Text_Room", "Text_Players", "Text_Map", "Text_Mode"));
			ui.panel_leaders = Obj("PanelLeaders", lobby);
			ui.leaderBtnsParentTF = Obj("LeaderRows", ui.panel_leaders.transform).transform;
			ui.leaderBtnPrefab = Prefab("LeaderBtn", b => {
				Row(b, false, "Text_Rank", "Text_Name", "Text_XP", "Text_Level");
				Obj("Image_Flag", b.transform).AddComponent<Image>();
			});
			ui.panel_news = Obj("PanelNews", lobby);
			ui.newsText = Txt("NewsText", ui.panel_news.transform);
			ui.panel_createRoom = Obj("PanelCreateRoom", lobby);
			InputField maxLevel = Field("MaxLevel", ui.panel_createRoom.transform);
			ReqLevelInput req = maxLevel.gameObject.AddComponent<ReqLevelInput>();
			maxLevel.onEndEdit.AddListener(_ => req.setRoomMaxLevel(maxLevel));
			for (int i = 0; i < MapNames.Length; i++) {
				// A per-iteration copy, because the lambdas would otherwise share i and all see
				// MapNames.Length once the loop ends.
				int mapIndex = i;
				Button map = Btn("Map_" + MapNames[i], ui.panel_createRoom.transform, MapNames[i]);
				map.gameObject.AddComponent<CreateMapBtn>();
				map.onClick.AddListener(() => ui.createRoom(mapIndex));
			}
		}

		// The daily XP offer: its button opens the offer, whose button starts the rewarded ad.
		static void DailyOffer(Transform lobby) {
			DailyEarnXP daily = Obj("DailyEarnXP", lobby).AddComponent<DailyEarnXP>();
			daily.openBtn = Btn("EarnXP", daily.transform);
			daily.offerRewardPanel = Obj("OfferPanel", daily.transform);
			daily.offerDescriptionText = Txt("OfferText", daily.offerRewardPanel.transform);
			daily.confirmBtn = Btn("WatchAd", daily.offerRewardPanel.transform, "Watch Ad");
			// Opening only shows the panel; it starts hidden on the next line.
			daily.openBtn.onClick.AddListener(() => daily.offerRewardPanel.SetActive(true));
			daily.offerRewardPanel.SetActive(false);
		}

		static void LoginPanel(Transform canvas) {
			GameObject go = Obj("LoginPanel", canvas);
			go.AddComponent<Image>();
			LoginPanel lp = go.AddComponent<LoginPanel>();
			lp.panelInfoBox = Obj("InfoBox", go.transform);
			lp.txtInfo = Txt("Info", lp.panelInfoBox.transform);
			lp.panelLogin = Obj("PanelLogin", go.transform);
			lp.btnLogin = Btn("Login", lp.panelLogin.transform);
			lp.btnRegister = Btn("Register", lp.panelLogin.transform);
			lp.btnPlayAsGuest = Btn("PlayAsGuest", lp.panelLogin.transform, "Play as Guest");
			lp.panelInputLogin = Obj("PanelInputLogin", go.transform);
			lp.inputLogin = Field("LoginField", lp.panelInputLogin.transform);
			lp.panelInputPass = Obj("PanelInputPass", go.transform);
			lp.inputPass = Field("PasswordField", lp.panelInputPass.transform);
			lp.panelNewAccount = Obj("PanelNewAccount", go.transform);
			lp.inputNickname = Field("NicknameField", lp.panelNewAccount.transform);
			lp.btnCreateNewAccount = Btn("CreateAccount", lp.panelNewAccount.transform, "Create");
			lp.btnCancelNewAccount = Btn("CancelAccount", lp.panelNewAccount.transform, "Cancel");
			lp.lockFormsObj = Txt("LockForms", go.transform, "...").gameObject;
			// The "..." lock text stays hidden until LoginPanel shows it.
			lp.lockFormsObj.SetActive(false);
		}

		static void LobbyChat(Transform canvas) {
			SuperChat chat = Obj("LobbyChat", canvas).AddComponent<SuperChat>();
			chat.chatPanel = Obj("ChatPanel", chat.transform);
			// The chat panel starts hidden; its ScrollRect sits on the panel itself.
			chat.chatPanel.SetActive(false);
			chat.scrollRect = chat.chatPanel.AddComponent<ScrollRect>();
			chat.msgBtnContainer = Obj("ChatLines", chat.chatPanel.transform);
			chat.inputField = Field("ChatField", chat.chatPanel.transform);
			// Prefab returns an already registered "MsgBtn" when there is one, so this builder
			// runs at most once per registration.
			chat.msgBtnPrefab = Prefab("MsgBtn", m => {
				Txt("Msg", m.transform);
				MsgBtn msg = m.AddComponent<MsgBtn>();
				msg.btnDelete = Btn("Delete", m.transform);
				msg.btnKick = Btn("Kick", m.transform);
				msg.btnBan = Btn("Ban", m.transform);
				msg.btnBlock = Btn("Block", m.transform);
			});
		}

		static void WrongVersion(Transform canvas) {
			WrongVersionPanel wv = Obj("WrongVersionPanel", canvas).AddComponent<WrongVersionPanel>();
			wv.panelObj = Obj("Panel", wv.transform);
			wv.infoTxt = Txt("VersionInfo", wv.panelObj.transform);
			wv.downloadBtn = Btn("Download", wv.panelObj.transform);
			// The Link component sits on the download button's own object.
			wv.link = wv.downloadBtn.gameObject.AddComponent<Link>();
			wv.panelObj.SetActive(false);
		}

		public static Text Txt(string name, Transform parent, string text = "") {
			Text t = Obj(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		// A button with its label in a child "Text".
		public static Button Btn(string name, Transform parent, string label = null) {
			GameObject go = Obj(name, parent);
			go.AddComponent<Image>();
			// The label defaults to the name: Btn("Quit", lobby) shows "Quit", while an explicit
			// label such as "Log out" overrides it.
			Txt("Text", go.transform, label ?? name);
			return go.AddComponent<Button>();
		}

		public static InputField Field(string name, Transform parent) {
			InputField f = Obj(name, parent).AddComponent<InputField>();
			// The field's visible text is its child named "Text".
			f.textComponent = Txt("Text", f.transform);
			return f;
		}

		// A list row: texts by name, and a button on the row when it is clicked.
		static void Row(GameObject row, bool isButton, params string[] texts) {
			// The Image gives the row a graphic, which the optional Button can use as its target.
			row.AddComponent<Image>();
			foreach (string t in texts) {
				Txt(t, row.transform);
			}
			if (isButton) {
				row.AddComponent<Button>();
			}
		}
	}
}
