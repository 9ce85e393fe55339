/*
 * Runs the lobby menu. In the Lobby scene, Start seeds a random room name and invokes updateGUI
 * every second; updateGUI shows panels by menuMode and rebuilds the room list from Photon. Room
 * buttons are reused: updateRoomListing first gathers all existing buttons into
 * roomBtnsNotAccountedFor, getRoomBtn takes each reused or new button off that list, and
 * cleanRoomBtns destroys what remains, so the three must run in that order. Map, room name, host
 * flag and max level live in GameData.s.choices, and joinRoom or createRoom then loads the Garage
 * or the map scene. Leaders and news come over HTTP in coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Zalritor
{
	public class MainMenu : MonoBehaviour
	{
		/// <summary>
		/// Awake sets this to the newest instance.
		/// </summary>
		public static MainMenu s;
		bool loadingScene;
		bool holdingShiftDown;
		string[] leaders;
		Game g;
		/// <summary>
		/// None of these four properties stores anything here; each reads and writes
		/// GameData.s.choices.
		/// </summary>
		MapInfo chosenMap { get { return GameData.s.choices.chosenMap; } set { GameData.s.choices.chosenMap = value; } }
		bool roomIsHost { get { return GameData.s.choices.isHost; } set { GameData.s.choices.isHost = value; } }
		string chosenRoomName { get { return GameData.s.choices.chosenRoomName; } set { GameData.s.choices.chosenRoomName = value; } }
		int chosenRoomMaxLevel { get { return GameData.s.choices.chosenRoomMaxLevel; } set { GameData.s.choices.chosenRoomMaxLevel = value; } }
		SplashUI splashUI;
		/// <summary>
		/// This counts only updateGUI passes that get past the single-player and login check. The
		/// create button needs more than 3, so with invokes at 0, 1, 2 and 3 seconds it first shows
		/// on the fourth pass.
		/// </summary>
		int cGUIupdate = 0;
		/// <summary>
		/// Buttons under roomBtnsParentTF that the current listing pass has not yet reused;
		/// whatever is left is destroyed.
		/// </summary>
		List<GameObject> roomBtnsNotAccountedFor;
		int showTotalRooms = 0;
		int showTotalPlayers = 0;
		/// <summary>
		/// This is set through setTab to "Lobby", "Find", "CreateRoom", "Leaders" or "News";
		/// updateGUI and updateRoomListing branch on it.
		/// </summary>
		string menuMode = "Lobby";
		string newRoomName = "";
		/// <summary>
		/// This holds the Time.time at which the CreateRoom tab was last opened.
		/// </summary>
		public static float prevCreateRoomTime;

		void Awake()
		{
			s = this;
			g = Game.s;
			menuMode = "Lobby";
			Game.s.setCursor( true );
		}

		void Start()
		{
			// Outside the Lobby scene, splashUI is not set here and no repeating update starts,
			// though Awake has still registered s.
			if ( SceneManager.GetActiveScene().name != "Lobby" )
				return;

			roomIsHost = false;
			// The integer overload of Random.Range excludes its maximum, so this yields 1000 to
			// 9998.
			chosenRoomName = "Room " + UnityEngine.Random.Range(1000, 9999);
			chosenRoomMaxLevel = -1;
			splashUI = SplashUI.s;
			InvokeRepeating ("updateGUI", 0f, 1f);
		}

		public void setRoomMaxLevel( int maxLevel )
		{
			chosenRoomMaxLevel = maxLevel;
			print( "chosenRoomMaxLevel: " + chosenRoomMaxLevel);
		}
		
		void Update()
		{
			if ( g.isInLobby ) {
				// Each press or release of Shift rebuilds the listing at once, so the create
				// button switches label right away instead of on the next tick.
				bool nowShiftDown = ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) );
				if ( !holdingShiftDown && nowShiftDown )
				{
					holdingShiftDown = true;
					updateRoomListing();
				}
				else if ( !nowShiftDown && holdingShiftDown )
				{
					holdingShiftDown = false;
					updateRoomListing();
				}
			}
		}

		public void updateGUI()
		{
			// This returns before cGUIupdate is incremented, so skipped passes do not count toward
			// showing the create button.
			if ( Game.isSinglePlayer || !phpLogin.logged )
				return;

			cGUIupdate++;
			if ( g.isInLobby ) {
				splashUI.bBack.gameObject.SetActive( PhotonNetwork.connected );
			}

			if ( g.isInLobby && ( menuMode == "Lobby" || menuMode == "Find" ) ) {
				if ( !splashUI.panel_RoomListing.activeInHierarchy )
					splashUI.panel_RoomListing.SetActive(true);

				updateRoomListing();
			}
			else if ( splashUI.panel_RoomListing.activeInHierarchy ) {
				splashUI.panel_RoomListing.SetActive( false );
			}


			if ( g.isInLobby && menuMode == "Leaders" ) {
				if ( !splashUI.panel_leaders.activeInHierarchy )
					splashUI.panel_leaders.SetActive( true );
			}
			else if ( splashUI.panel_leaders.activeInHierarchy ) {
				splashUI.panel_leaders.SetActive( false );
			}


			if ( g.isInLobby && menuMode == "News" ) {
				if ( !splashUI.panel_news.activeInHierarchy )
					splashUI.panel_news.SetActive( true );
			}
			else if ( splashUI.panel_news.activeInHierarchy ) {
				splashUI.panel_news.SetActive( false );
			}


			if ( g.isInLobby ) {
				// With 1 player in 3 rooms, this shows "1 Player" and "3 Rooms" on two lines. The
				// player total includes rooms the listing filtered out, while the room total does
				// not.
				if ( showTotalPlayers > 0 ) {
					string ptag;
					if ( showTotalPlayers == 1 )
						ptag = "Player"; else ptag = "Players";

					string rtag;
					if ( showTotalRooms == 1 )
						rtag = "Room"; else rtag = "Rooms";

					splashUI.playersRoomsTxt.text = showTotalPlayers + " " + ptag + "\n" + showTotalRooms + " " + rtag;
				} else {
					splashUI.playersRoomsTxt.text = "";
				}
			}
		}

		void updateLeadersPanel()
		{
			// Old rows are removed first, so each fetch rebuilds the panel from scratch.
			mgExtensions.DestroyChildren( splashUI.leaderBtnsParentTF );

			// Each leader entry is "nickname,xp,flag". An entry with a single field is skipped; one
			// without a flag is shown without one.
			if ( leaders != null && leaders.Length > 0 ) {
				int rank = 0;
				foreach ( string l in leaders ) {
					// rank is incremented before the test, so at most 199 rows are shown, ranked 1
					// to 199.
					if ( ++rank > 199 )
						break;
					if ( l.Split(","[0]).Length > 1 ) {
						string flag = l.Split(","[0]).Length > 2 ? l.Split(","[0])[2] : "";
						string nickname = l.Split(","[0])[0];

						Sprite flagSp = GameData.s.GetFlagSprite( flag );

						GameObject leaderBtn = Instantiate( splashUI.leaderBtnPrefab );
						if ( flagSp != null )
							leaderBtn.transform.Find("Image_Flag").GetComponent<Image>().sprite = flagSp;
						leaderBtn.transform.Find( "Text_Rank" ).GetComponent<Text>().text = rank + "";
						leaderBtn.transform.Find( "Text_Name" ).GetComponent<Text>().text = nickname;
						// The shown XP is the raw value scaled by Game.xpCoef and floored, for
						// example 1000 with a coefficient of 1.5 gives 1500. The level below still
						// uses the raw value.
						int fakeXP = Mathf.FloorToInt( Game.xpCoef * int.Parse( l.Split(","[0])[1] ) );
						leaderBtn.transform.Find( "Text_XP" ).GetComponent<Text>().text = fakeXP.Commas();
						leaderBtn.transform.Find( "Text_Level" ).GetComponent<Text>().text = Game.calcLevel( int.Parse( l.Split(","[0])[1] ) ) + "";
						leaderBtn.transform.SetParent( splashUI.leaderBtnsParentTF, false );
					}
				}
			}
		}

		void updateRoomListing()
		{
			int totalActualRooms = 0;
			showTotalPlayers = 0;
			// Every current button starts out unaccounted for; getRoomBtn claims the ones still
			// needed.
			roomBtnsNotAccountedFor = mgExtensions.GetAllChildren( splashUI.roomBtnsParentTF.gameObject );
			RoomInfo[] ri_array = PhotonNetwork.GetRoomList();
			// RoomCompare puts rooms with more players first.
			System.Array.Sort(ri_array, new RoomCompare()); // sort by num players
			List<RoomBtnData> roomBtnDatas = new List<RoomBtnData>();

			foreach( RoomInfo ri1 in ri_array ) 
			{
				showTotalPlayers += ri1.PlayerCount;
				string roomName = ri1.Name;
				// countdownToRace is stored as a double and truncated: 10.9 becomes 10 and is
				// hidden, while 11.2 becomes 11 and stays listed. Rooms without the property are
				// kept.
				if (( ri1.CustomProperties["countdownToRace"] != null ) && ( (int)(double) ri1.CustomProperties["countdownToRace"] < 11 ) )
					continue;

				string roomMapName = ( string )ri1.CustomProperties["levelName"];
				if ( !GameData.s.hasMap( roomMapName ) ) continue; // only list maps that we have
				int roomMapNetVersion = 0;
				if ( ri1.CustomProperties["netVersion"] != null )
					roomMapNetVersion = (int)ri1.CustomProperties["netVersion"];
				else
					roomMapNetVersion = 0;
			
				int loc_netVersion = GameData.s.getMapInfo( roomMapName ).GetNetVersion();
				if ( roomMapNetVersion != loc_netVersion ) continue; // version must match for compatibility
				// The unboxing cast expects curGameState to be present; rooms that are changing
				// level are left out of both counts and buttons.
				if ( (GameState) ri1.CustomProperties["curGameState"] != GameState.LEVEL_CHANGING ) {
					int thisRoomMaxLevel = -1;
					if ( ri1.CustomProperties[ "maxLevel" ] != null )
						thisRoomMaxLevel = (int)ri1.CustomProperties[ "maxLevel" ];
					// A maxLevel of -1, or a missing one, means no limit and gives empty text.
					string thisRoomMaxLevelStr = ( thisRoomMaxLevel == -1 ) ? "" : ( "Max Lvl: " + thisRoomMaxLevel );
					bool thisRoomTreesEnabled = true;
					// A room without the treesEnabled property counts as having trees enabled.
					thisRoomTreesEnabled = ( ri1.CustomProperties[ "treesEnabled" ] == null || ( bool )ri1.CustomProperties[ "treesEnabled" ] );
					// For a room with max level 20 and trees on, the mode text becomes "Max Lvl:
					// 20" and "Trees" on a second line; without a level it is just "Trees".
					string td = ( thisRoomMaxLevelStr.Length > 0 ) ? "\nTrees" : "Trees";
					if ( GameData.s.getMapInfo( roomMapName ).hasTreesOption )
						thisRoomMaxLevelStr += ( thisRoomTreesEnabled ) ? td : "";

					totalActualRooms++;

					if ( menuMode == "Find" ) {
						// In Find mode, each nickname in the comma-separated roomNicknames gets
						// its own entry. Empty pieces, such as one after a trailing comma, are
						// skipped.
						string roomPlayerNicknames = ri1.CustomProperties["roomNicknames"] as string;
						if ( roomPlayerNicknames != null ) {
							foreach ( string player in roomPlayerNicknames.Split(",".ToCharArray()) ) {
								if ( player == "" ) continue;
								roomBtnDatas.Add( new RoomBtnData( ri1, ri1.Name, roomMapName, thisRoomMaxLevelStr, thisRoomMaxLevel, player, thisRoomTreesEnabled ) );
							}
						}
					}
					else {
						GameObject roomNameBtnObj = getRoomBtn( ri1.Name, roomMapName, thisRoomMaxLevelStr );
						Button roomNameBtn = roomNameBtnObj.GetComponent<Button>();
						roomNameBtn.onClick.RemoveAllListeners();
						Text playersTxt = roomNameBtn.transform.Find("Text_Players").GetComponent<Text>();
						// The lobby shows capacity as MaxPlayers - 2. With MaxPlayers 10, 8
						// players shows [FULL] and disables the button, and 7 shows "7 / 8". Find
						// mode uses MaxPlayers - 1 instead.
						if ( ri1.PlayerCount >= ri1.MaxPlayers - 2 ) {
							playersTxt.text = "[FULL]";
							roomNameBtn.interactable = false;
						}
						else {
							playersTxt.text = ri1.PlayerCount + " / " + (ri1.MaxPlayers - 2);
							roomNameBtn.interactable = true;
							// roomName and the other captured locals are declared inside the loop,
							// so each listener joins its own room.
							roomNameBtn.onClick.AddListener( () => { joinRoom( roomName, roomMapName, thisRoomMaxLevel, thisRoomTreesEnabled ); } );
						}
					}
				}

			}

			showTotalRooms = totalActualRooms;

			// The create button goes through getRoomBtn like a room, so it is reused between
			// passes and survives cleanRoomBtns.
			if ( menuMode == "Lobby" && cGUIupdate > 3 ) {
				GameObject createRoomBtn;
				// A private room is offered only in the editor while Shift is held, and the choice
				// flag is rewritten on every listing pass.
				if ( Application.isEditor && holdingShiftDown ) {
					GameData.s.choices.chosePrivateRoom = true;
					createRoomBtn = getRoomBtn( "[ CREATE PRIVATE ]", "", "" );
				} else {
					GameData.s.choices.chosePrivateRoom = false;
					createRoomBtn = getRoomBtn( "[ CREATE NEW ]", "", "" );
				}
				// This keeps the create button below all room buttons.
				createRoomBtn.transform.SetAsLastSibling();
				createRoomBtn.transform.Find("Text_Players").GetComponent<Text>().text = "";
				createRoomBtn.GetComponent<Button>().onClick.RemoveAllListeners();
				createRoomBtn.GetComponent<Button>().onClick.AddListener( openCreateRoomTab );
			}

			if ( menuMode == "Find" && roomBtnDatas.Count > 0 ) {
				RoomBtnData[] roomBtnDatas_array = roomBtnDatas.ToArray();
				// RoomBtnCompare orders entries by the level in brackets in each nickname, highest
				// first.
				System.Array.Sort(roomBtnDatas_array, new RoomBtnCompare()); // sort by level
				foreach( RoomBtnData roomBtnData in roomBtnDatas_array ) {
					string roomMaxLevelStr = ( roomBtnData.roomMaxLevelStr == "-1" ) ? "" : roomBtnData.roomMaxLevelStr;
					// Passing the nickname makes getRoomBtn match both room and player, so each
					// player in a room gets a separate button.
					GameObject roomNameBtnObj = getRoomBtn( roomBtnData.name, roomBtnData.map, roomMaxLevelStr, roomBtnData.playerNickname );
					Button roomNameBtn = roomNameBtnObj.GetComponent<Button>();
					roomNameBtn.onClick.RemoveAllListeners();
					Text statusTxt = roomNameBtn.transform.Find("Text_Mode").GetComponent<Text>();

					if ( roomBtnData.roomInfo.PlayerCount >= roomBtnData.roomInfo.MaxPlayers - 1 ) {
						statusTxt.text = "[FULL]";
						roomNameBtn.interactable = false;
					}
					else {
						roomNameBtn.interactable = true;
						roomNameBtn.onClick.AddListener( () => { joinRoom( roomBtnData.name, roomBtnData.map, roomBtnData.roomMaxLevel, roomBtnData.treesEnabled ); } );
					}
				}
			}


			// Buttons not reused in this pass are destroyed here, such as those for rooms that
			// vanished or were filtered out, or rows from the other mode.
			cleanRoomBtns();
		}

		void cleanRoomBtns()
		{
			foreach( GameObject go in roomBtnsNotAccountedFor ) {
				Destroy( go );
			}
		}

		GameObject accountRoomBtn( GameObject roomBtnObj )
		{
			// A button that was already claimed is no longer in the list, so it stays
			// unclaimed-free and cleanRoomBtns leaves it alone.
			if ( roomBtnsNotAccountedFor.Contains( roomBtnObj ) ) {
				roomBtnsNotAccountedFor.Remove( roomBtnObj );
			}
			return roomBtnObj;
		}

		struct RoomBtnData {
			public RoomInfo roomInfo;
			public string name;
			public string map;
			public string roomMaxLevelStr;
			public int roomMaxLevel;
			public string playerNickname;
			public bool treesEnabled;

			public RoomBtnData( RoomInfo roomInfo, string name, string map, string roomMaxLevelStr, int roomMaxLevel, string playerNickname, bool treesEnabled ) {
				this.roomInfo = roomInfo;
				this.name = name;
				this.map = map;
				this.roomMaxLevelStr = roomMaxLevelStr;
				this.roomMaxLevel = roomMaxLevel;
				this.playerNickname = playerNickname;
				this.treesEnabled = treesEnabled;
			}
		}

		/// <summary>
		/// This reuses the first child whose Text_Room equals roomName. When playerName is given,
		/// Text_Players must also match. Otherwise it creates a button from the prefab, and in both
		/// cases the button is claimed before it is returned.
		/// </summary>
		GameObject getRoomBtn( string roomName, string mapName, string maxLevelStr, string playerName="" )
		{
			foreach( Transform t in splashUI.roomBtnsParentTF ) {
				if ( t.Find("Text_Room").GetComponent<Text>().text == roomName ) {
					if ( playerName.Length == 0 )
						return accountRoomBtn( t.gameObject );
					else {
						if ( t.Find("Text_Players").GetComponent<Text>().text == playerName )
							return accountRoomBtn( t.gameObject );
					}
				}
			}
			
			GameObject roomBtn = Instantiate( splashUI.roomBtnPrefab );
			roomBtn.transform.Find("Text_Room").GetComponent<Text>().text = roomName;
			if ( playerName.Length > 0 )
				roomBtn.transform.Find("Text_Players").GetComponent<Text>().text = playerName;
			roomBtn.transform.Find("Text_Map").GetComponent<Text>().text = mapName;
			roomBtn.transform.Find("Text_Mode").GetComponent<Text>().text = maxLevelStr;
			roomBtn.transform.SetParent( splashUI.roomBtnsParentTF, false );
			if ( roomBtn.gameObject.GetComponent<PointerEventsController>() == null )
				roomBtn.gameObject.AddComponent<PointerEventsController>();
			return accountRoomBtn( roomBtn );
		}

		public void setTab( string newTab )
		{
			// Both panels are hidden first, and each case turns back on only what it needs.
			menuMode = newTab;
			if ( !splashUI ) splashUI = SplashUI.s;
			splashUI.panel_RoomListing.SetActive( false );
			splashUI.panel_createRoom.SetActive( false );
			switch ( newTab ) {
				case "CreateRoom":
				prevCreateRoomTime = Time.time;
				// With exactly one configured map, the create panel is skipped and a room on map 0
				// is created at once.
				if ( GameData.s.settings.maps.Length == 1 ) {
					createRoom( 0 );
					break;
				}
				else {
					splashUI.panel_createRoom.SetActive( true );
					break;
				}
				
				case "Lobby":
				splashUI.panel_RoomListing.SetActive( true );
				// Lobby and Find clear all buttons so the new mode's rows are built fresh.
				mgExtensions.DestroyChildren( splashUI.roomBtnsParentTF );
				break;

				case "Find":
				mgExtensions.DestroyChildren( splashUI.roomBtnsParentTF );				
				break;

				case "Leaders":
				StartCoroutine( ShowLeaders() );
				break;

				case "News":
				StartCoroutine( ShowNews() );
				break;
			}
			// Panels and counts refresh now instead of on the next one-second tick.
			splashUI.updateUI();
			updateGUI();
		}


		/// <summary>
		/// This takes the first room that has space and a nonzero countdownToRace, uses its map and
		/// joins as non-host. With no such room, or no rooms at all, it becomes host. The double
		/// cast expects countdownToRace to be present in every room it checks.
		/// </summary>
		void getRaceRoom()
		{
			RoomInfo loc_ri = null;

			if ( PhotonNetwork.GetRoomList().Length == 0 ) {
				print( "..no races available.." );
				roomIsHost = true;
				return;
			}

			// look thru rooms
			foreach( RoomInfo ri in PhotonNetwork.GetRoomList() ) {
				if ( ( ri.PlayerCount < ri.MaxPlayers ) && ((double)ri.CustomProperties[ "countdownToRace" ] != 0 ) ) {
					loc_ri = ri;
					chooseMap( loc_ri.CustomProperties[ "levelName" ] as string );
					break;
				}
			}

			if ( loc_ri == null ) {			
				roomIsHost = true;
			}
			else {
				roomIsHost = false;
				chosenRoomName = loc_ri.Name;
			}
		}

		void chooseMap( string mapName )
		{
			print( "chooseMap: " + mapName );
			chosenMap = GameData.s.getMapInfo( mapName );
		}

		void joinRoom( string roomName, string mapName, int roomMaxLevel, bool treesEnabled )
		{
			// Nothing happens when phpLogin.s.alreadyLoggedIn() returns true, and createRoom uses
			// the same check.
			if ( phpLogin.s.alreadyLoggedIn() )
				return;

			roomIsHost = false;
			chosenRoomName = roomName;
			chosenRoomMaxLevel = roomMaxLevel;
			chooseMap( mapName );
			// The room's trees setting is stored in PlayerPrefs as "true" or "false" under a key
			// that includes the map name.
			if ( chosenMap.hasTreesOption )
				PlayerPrefs.SetString( "RoomOption-TreesEnabled-" + mapName, ( treesEnabled ) ? "true" : "false" );

			phpLogin.updateXPstats();
			if ( GameData.s.settings.hasGarage )
				loadScene( "Garage" ); else
				loadChosenMap();
		}

		public void createRoom( int mapIndex )
		{
			if ( phpLogin.s.alreadyLoggedIn() )
				return;

			SplashUI.s.panel_createRoom.SetActive( false );
			string mapName = GameData.s.settings.maps[ mapIndex ].name;
			chooseMap( mapName );
			// A random name is picked only when newRoomName is empty; after that the same name is
			// reused for later rooms from this instance.
			if ( newRoomName.Length == 0 )
				newRoomName = "Room " + Random.Range(1000, 9999);
			chosenRoomName = newRoomName;
			roomIsHost = true;
			phpLogin.updateXPstats();
			if ( GameData.s.settings.hasGarage )
				loadScene( "Garage" ); else
				loadChosenMap();
		}

		public void loadChosenMap()
		{
			// When no map has been chosen, the first configured map is used.
			if ( !chosenMap )
				chooseMap( GameData.s.settings.maps[0].name );
			Game.s.setCursor( true );
			loadScene( chosenMap.name );
		}

		public void loadScene( string sceneName )
		{
			// loadingScene is never cleared here, so after the first call this instance ignores
			// every later load request.
			if ( loadingScene )
				return;
			Game.s.setCursor( true );
			loadingScene = true;
			if ( SplashUI.s ) { // could be preloading
				if ( SplashUI.s.panel_RoomListing ) SplashUI.s.panel_RoomListing.SetActive( false );
				SplashUI.s.loadingObj.SetActive( true );
			}
			StartCoroutine( startLoadScene( sceneName ) );
		}

		IEnumerator startLoadScene( string sceneName )
		{
			// Waiting one frame lets the loading object turned on in loadScene show before the
			// scene load starts.
			yield return null;

			SceneManager.LoadScene( sceneName );
		}


		bool wwwBusy_ShowLeaders = false;
		IEnumerator ShowLeaders()
		{
			// The busy flag drops repeated Leaders clicks while a request is still running.
			if ( wwwBusy_ShowLeaders )
				yield break;
			wwwBusy_ShowLeaders = true;

			var www = UnityWebRequest.Get( phpLogin.URL_getLeaders );
			yield return www.SendWebRequest();

			if(mgExtensions.hasError(www)) {
				print( "www error: " + www.error + ":" + mgExtensions.text(www) );
			}
			else {
				string content = mgExtensions.text(www);
				// Entries are separated by '~', and updateLeadersPanel splits each one on commas.
				leaders = content.Split("~"[0]);
				updateLeadersPanel();
			}
			www.Dispose();


			wwwBusy_ShowLeaders = false;
		}

		IEnumerator ShowNews()
		{
			splashUI.newsText.text = "\n...Connecting...";

			WWWForm form = new WWWForm();
			form.AddField("callback", "getNews");
			// The news text is the raw response body; on failure, the request error is shown with
			// an apology.
			var www = UnityWebRequest.Post( phpLogin.phpPath + "callback.php", form );
			yield return www.SendWebRequest();

			if ( mgExtensions.hasError(www) ) {
				splashUI.newsText.text = www.error + "\n(Sorry)\n Cannot connect at this time.\nPlease try again later.";
				www.Dispose();
			}
			else {
				splashUI.newsText.text = mgExtensions.text(www);
				www.Dispose();
			}
		}


		void openCreateRoomTab()
		{
			setTab("CreateRoom");
		}

		class RoomCompare: Comparer<RoomInfo>{
			public override int Compare( RoomInfo roomX, RoomInfo roomY )
			{
				// Returns a positive value when roomY has more players, so it sorts first; for
				// example, X with 3 and Y with 5 gives 2.
				return roomY.PlayerCount-roomX.PlayerCount;
			}
		}

		class RoomBtnCompare: Comparer<RoomBtnData>{
			public override int Compare( RoomBtnData roomA, RoomBtnData roomB )
			{
				int maxLevelA = parseLevelFromName( roomA.playerNickname );
				int maxLevelB = parseLevelFromName( roomB.playerNickname );
				return maxLevelB - maxLevelA;
			}

			int parseLevelFromName( string name )
			{
				// This reads the number inside the last brackets, so "Ann [12]" gives 12, and a
				// name without "[" gives 0. int.Parse throws if the bracketed text is not a
				// number.
				if ( !name.Contains( "[" ) ) {
					return 0;
				}
				int pos1 = name.LastIndexOf( "[" ) + 1;
				int pos2 = name.LastIndexOf( "]" );
				return int.Parse( name.Substring( pos1, pos2 - pos1 ) );
			}

		}
	}
}
