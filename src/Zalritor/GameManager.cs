/*
 * Runs a match scene over Photon networking. Awake registers the singleton and this object as a
 * Photon message target. doStart either sets up an offline, single-player or editor-test match, or
 * starts connectToRoom, which creates the room with starting custom properties when hosting and
 * joins it otherwise. Once inside, OnJoinedRoom calls startGame and then the team choice that
 * leads to startClient, which publishes the local player's properties, spawns and places the
 * player and, on the master client, starts the round clock. Once-a-second coroutines then keep the
 * remaining time in room properties and remove idle players. sortThePlayerList and showResults
 * rank and display each round, and LeaveRoom saves XP before reloading the scene or the lobby.
 */
using LitJson;
using MTSimpleAnalytics.Runtime.Scripts;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Photon;
using ACTk;

namespace Zalritor{
	/// <summary>
	/// Singleton match controller. Deriving from PunBehaviour lets Photon callbacks such as
	/// OnJoinedRoom and OnPhotonCustomRoomPropertiesChanged arrive as overrides. doStart,
	/// startClient, startGame, sortThePlayerList, getMyRankPointsEarned and finish are virtual, so
	/// a subclass can replace parts of the flow.
	/// </summary>
	public class GameManager:PunBehaviour	{
		/// <summary>
		/// Raised at the end of startGame, which returns early for every play mode except Arena, so
		/// listeners fire only in Arena matches.
		/// </summary>
		public UnityEngine.Events.UnityEvent OnGameStarted = new();

		public bool isRecording;
		public Transform spawnsParent;
		public Terrain spawnTerrain;
		public GameObject[] mapManagers;
		public GameObject playerPrefab;
		public bool assignEntityChoiceByTeamChoice;

		public TeamName singlePlayerTeam = TeamName.Red;
		[Space(10), SerializeField] private AudioClip sndCountGetReady = default;
		[SerializeField] private float sndCountGetReadyVol = .2f;
		internal Game g;
		#region public variables
		/// <summary>
		/// Set in Awake, so the most recently awakened GameManager is the one every static caller
		/// reaches.
		/// </summary>
		public static GameManager s;

		/// <summary>
		/// Label of the last XP message; informXPEarned puts it in front of the amount unless it is
		/// "Kill".
		/// </summary>
		private string curInformType = "Kill";
		[NonSerialized]
		public bool leavingRoom;
		[NonSerialized]
		public mgCar car;
		[NonSerialized]
		public BotManager botManager;
		internal GameObject photon;
		/// <summary>
		/// The local player's Photon custom properties. startClient creates the table.
		/// setMyCustomProp and resetMyBattleProps edit it and resend the whole table, so they need
		/// startClient to have run first.
		/// </summary>
		internal ExitGames.Client.Photon.Hashtable myProps;

		public int curInformXP;
		/// <summary>
		/// Seconds without activity before slowPhotonUpdate warns the local player. The player is
		/// made to leave 10 seconds later, and other humans are kicked at the same total.
		/// </summary>
		internal float inactivityLogout = 180;
		internal float logoutCountdown = 10;
		/// <summary>
		/// Last whole-second countdown shown, so the warning is posted once per second value and
		/// not on every check.
		/// </summary>
		internal float prevLogoutCountdown;

        #region GameVariables
		internal Player[] sortedPlayerList;

		public static Color clr_brightRed = new Color(1f, .4f, .4f);
		public static Color clr_brightBlue = new Color(.4f, .4f, 1f);
		/// <summary>
		/// Static copy of the round's winner, taken from Game when the player list is sorted.
		/// </summary>
		public static string winningTeam = "";
		/// <summary>
		/// Base position numbers read from room properties in startGame. When both are 0, the bases
		/// stay where the scene placed them.
		/// </summary>
		internal int basePosNum_red;
		internal int basePosNum_blue; 
		internal ExitGames.Client.Photon.Hashtable[] sortedPlayerListResults;
		internal double prevRankTime = 999999d;
		[NonSerialized]
		public int totalEnemiesKilled;
        #endregion
        
		/// <summary>
		/// Read from the active scene on each access, so it follows scene loads.
		/// </summary>
		public string sceneName { get { return SceneManager.GetActiveScene().name; } }

		internal int totalBots = 5;


		#region Spawn,Start,Connect
		[SerializeField]
		public Camera cam;
		/// <summary>
		/// Set by OnCreatedRoom or OnJoinedRoom and cleared by OnLeftRoom. The second loop of
		/// connectToRoom waits on it.
		/// </summary>
		bool enteredRoom;
		public bool isShuttingDown;

		internal bool attemptingRoomConnection;
		internal float attemptingRoomConnectionSecs;
		/// <summary>
		/// Seconds connectToRoom keeps retrying before it shows "Unable to connect" and leaves.
		/// </summary>
		internal float attemptingRoomConnectionTimeout = 20;
		/// <summary>
		/// Becomes true once the master client runs the clock, or once a non-master sees a positive
		/// time. startCountdown ends the round only while this is true, so a client that reads 0
		/// before the master has written the time does not end the round early.
		/// </summary>
		[NonSerialized]
		public bool masterClientIsReady;
		#endregion
		#endregion
		
		public virtual void updateCarInfo(PlayerEntity _car){ }


		/// <summary>
		/// Counts kills by the local player. In Defend mode it also passes the running total to
		/// GameManagerDefend.
		/// </summary>
		public void playerKilledEnemy(Player enemyKilled){
			totalEnemiesKilled++;
			if (Game.playMode == PlayMode.Defend){
				GameManagerDefend.s.incrementTotalEnemiesKIlled(totalEnemiesKilled);
			}
		}

		/// <summary>
		/// A player alone in the room picks a team through the UI, with startClient as the
		/// callback. Otherwise the player joins the weaker team, with Blue as the default on a tie.
		/// The name is lowercased to match the stored "red"/"blue" values.
		/// </summary>
		private void startChooseTeam(){
			Game.s.setCursor(true);
			print("PhotonNetwork.room.PlayerCount=" + PhotonNetwork.room.PlayerCount);
			if (PhotonNetwork.room.PlayerCount <= 1){
				CanvasGame.s.showChooseTeam(startClient);
			}else{
				startClient(this.GetWeakerTeam(TeamName.Blue).ToString().ToLower());
			}
		}

		/// <summary>
		/// Scores how far red is ahead and returns the other team. Only other players are counted,
		/// and their XP totals are sums of levels, not averages. Example: red has 2 players at
		/// levels 12 and 8, blue has 1 at level 5; flags are 1–0 and kills 4–6. That gives 15/50 +
		/// 1*2 + 1*2 + (-2)/2 = 3.3, which is above 0, so Blue is returned. The four room counters
		/// are cast directly, so they must exist in the room properties, as connectToRoom sets
		/// them.
		/// </summary>
		public TeamName GetWeakerTeam(TeamName defaultTeam){
			TeamName defTeam = defaultTeam;

			int rf = (int)PhotonNetwork.room.CustomProperties["redFlags"];
			int bf = (int)PhotonNetwork.room.CustomProperties["blueFlags"];
			int rk = (int)PhotonNetwork.room.CustomProperties["redKills"];
			int bk = (int)PhotonNetwork.room.CustomProperties["blueKills"];

			int redPlayers = 0;
			int bluePlayers = 0;
			int redXpAvg = 0;
			int blueXpAvg = 0;
			foreach (PhotonPlayer player in PhotonNetwork.otherPlayers){
				string teamName = (string)player.CustomProperties["teamName"];
				int xp = 0;
				// XP is published as a string of raw points (see startClient) and turned into a
				// level here before it is summed.
				if (player.CustomProperties["xp"] != null){
					xp = Game.calcLevel(int.Parse((string)player.CustomProperties["xp"]));
				}

				if (teamName == "red"){
					redPlayers++;
					redXpAvg += xp;
				}else if (teamName == "blue"){
					bluePlayers++;
					blueXpAvg += xp;
				}
			}
			float avgXPdiff = redXpAvg - blueXpAvg;
			int playerDiff = redPlayers - bluePlayers;
			int flagDiff = rf - bf;
			int killDiff = rk - bk;

			// Weights: each extra player or flag counts 2, each kill counts 0.5, and each level of
			// summed difference counts 0.02.
			float badSide = avgXPdiff/50f + playerDiff*2 + flagDiff*2 + killDiff/2f;
			// An exact tie keeps the caller's default team.
			if (badSide != 0){
				defTeam = badSide > 0 ? TeamName.Blue : TeamName.Red;
			}
			return defTeam;
		}

		public override void OnConnectedToMaster(){
			Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room.");
		}

		public override void OnJoinedLobby(){
			Debug.Log("OnJoinedLobby(). This client is connected and does get a room-list, which gets stored as PhotonNetwork.GetRoomList().");
		}

		public override void OnCreatedRoom()
		{
			enteredRoom = true;
			print("OnCreatedRoom() : "+PhotonNetwork.room);
		}

		/// <summary>
		/// connectToRoom may also call this directly when the callback does not arrive. The guards
		/// skip setup for a disabled component, a single-player game or a player already leaving.
		/// Race mode starts the game without a team choice.
		/// </summary>
		public override void OnJoinedRoom(){
			enteredRoom = true;
			print("OnJoinedRoom() : "+PhotonNetwork.room);
			if (!enabled){ print(this+" is not enabled!"); return; }
			if (Game.isSinglePlayer){ print("WARNING: OnJoinedRoom() > Game.isSinglePlayer=" + Game.isSinglePlayer); return; }
			if (leavingRoom){ print("WARNING: OnJoinedRoom() : already leaving!"); LeaveRoom();return; }
			if (Application.isEditor){ print(PhotonNetwork.room.CustomProperties); }
			attemptingRoomConnection = false;

			if (g.isPlayLevel) {
				startGame();
				if (Game.playMode != PlayMode.Race) { 
					startChooseTeam();
				}
			}else{
				print("WARNING: is NOT PlayLevel .. so Leaving Room to try again...!");
				LeaveRoom();
			}
		}

		public override void OnLeftRoom(){
			enteredRoom = false;
		}

		/// <summary>
		/// Runs before Start, so Game.s and the send rates are in place before doStart connects.
		/// The targets set is created when it is missing, because LeaveRoom and
		/// OnDisconnectedFromPhoton set it to null, and this object must be in it to get Photon
		/// callbacks.
		/// </summary>
		private void Awake(){
			GameManager.s = this;
			cam = Camera.main;
			// Both send rates are 5 per second.
			PhotonNetwork.sendRate = 5;
			PhotonNetwork.sendRateOnSerialize = 5;
			doAwake();
			if (PhotonNetwork.SendMonoMessageTargets == null){
				PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
			}
			PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
		}

		protected void doAwake(){
			g = Game.s;
			// Audio is paused from Awake on play levels.
			if (g.isPlayLevel){ 
				AudioListener.pause = true;
			}
		}

		void Start() {
			doStart();
		}
		/// <summary>
		/// isShuttingDown is true after a quit begins and false again whenever the component is
		/// enabled.
		/// </summary>
		void OnApplicationQuit(){
			isShuttingDown = true;
        }
        private void OnEnable()
        {
			isShuttingDown = false;
		}

        private void returnToLobby(){
			SceneManager.LoadScene("Lobby");
		}

		/// <summary>
		/// Steps in order: start an editor test player, send players who are not logged in back to
		/// the lobby, create the chosen map manager, stop in bot debug mode, set up offline or
		/// single-player play, and otherwise connect to the chosen room.
		/// </summary>
		public virtual void doStart(){
			print("GameManager.doStart()");
			if (Game.s.editorTestPlayerObj && Game.s.editorTestPlayerObj.gameObject.GetActive()){
				Game.s.startTestPlayer();
				startClient(singlePlayerTeam.ToString());
			}
			// Invoke by method name delays the lobby load by half a second. The return skips the
			// rest of setup.
			if (!phpLogin.logged && !Game.netOff && Game.isMultiplayer && !Game.inEditorTestMapMode){ print("Game.inEditorTestMapMode=" + Game.inEditorTestMapMode); Invoke("returnToLobby", .5f); return; }
			if (mapManagers.Length > 0){
                // chosenMapID is 1-based here, so map 1 uses mapManagers[0].
                Instantiate(mapManagers[ClientData.chosenMapID - 1]);
			}
			botManager = BotManager.s;
			if (botManager && botManager.dbMode){
				return;
			}
			// Offline and single-player play levels never reach connectToRoom, whatever the play
			// mode. Only Arena and Defend do setup here: editor test maps spawn bots and start the
			// first round directly, and other maps assign the single-player team.
			if (g.isPlayLevel && g.client){
				if (Game.netOff || Game.isSinglePlayer){
					if (Game.playMode == PlayMode.Arena || Game.playMode == PlayMode.Defend){
						if (Game.inEditorTestMapMode){
							if (botManager){ botManager.startSpawnBots(); }
							g.startFirstRound();
						}else{
							g.client.assignTeam(singlePlayerTeam, true);
						}
					}
					return;
				}
			}
			// Outside the editor, reaching this scene with no chosen room name sends the player
			// back to the lobby.
			if (GameData.s.choices.chosenRoomName.Length == 0 && !Application.isEditor && Application.loadedLevelName != "Lobby"){
				SceneManager.LoadScene("Lobby");
				return;
			}

			if (sceneName == "Lobby"){ print("We are still in lobby!  Aborting!"); return; }
			SuperChat.s.startRemoveLobbyPlayer();
			StartCoroutine(connectToRoom());    
		}

		/// <summary>
		/// The host first builds the room options. The first loop then retries once a second until
		/// PhotonNetwork.room exists, a CreateRoom call succeeds, or the 20-second timeout makes
		/// the player leave. The second loop waits for the created/joined callback and calls
		/// OnJoinedRoom itself if the room is up and connected without it.
		/// </summary>
		internal IEnumerator connectToRoom(){
			attemptingRoomConnection = true;
			float startTime = Time.time;
			RoomOptions roomOptions = null;
			if (GameData.s.choices.isHost){
				int maxPlayers = GameData.s.settings.maxPlayersPerRoom;

				string nicknames = "";
				string logins = "";
				// GetWeakerTeam and startClient cast several of these keys directly, so each
				// counter starts here at an int 0 and curTimeLeft starts at a double.
				ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
				roomProperties.Add("roomNicknames", nicknames);
				roomProperties.Add("roomLogins", logins);
				roomProperties.Add("levelName", sceneName);
				roomProperties.Add("maxLevel", GameData.s.choices.chosenRoomMaxLevel);
				// The per-map preference is a string. It is added as a bool, and only when one has
				// been saved.
				string treesEnabled = PlayerPrefs.GetString("RoomOption-TreesEnabled-" + GameData.s.choices.chosenMap.name);
				if (treesEnabled.Length>0) { roomProperties.Add("treesEnabled", treesEnabled=="true"); }
				if (GameData.s.choices.chosePrivateRoom){
					print("MainMenu.chosenRoomIsPrivate!!!");
					roomProperties.Add("netVersion", 999999);//make sure no one can join a group specified room
				}else{
					roomProperties.Add("netVersion", GameData.s.getMapInfo(sceneName).GetNetVersion());
				}

				roomProperties.Add("blueKills", 0);
				roomProperties.Add("redKills", 0);
				if (GameData.s.settings.isSoccarGame){
					roomProperties.Add("blueGoals", 0);
					roomProperties.Add("redGoals", 0);
				}
				roomProperties.Add("blueFlags", 0);
				roomProperties.Add("redFlags", 0);
				roomProperties.Add("flagOwner_red", "");
				roomProperties.Add("flagOwner_blue", "");
				roomProperties.Add("curTimeLeft", 0.0);
				roomProperties.Add("curGameState", (int)GameState.Nothing);
				roomProperties.Add("createdByLevel", phpLogin.curLevel);
				if (uSky.uSkyTimeManager.s){ roomProperties.Add("timeOfDay", (float)uSky.uSkyTimeManager.s.getTime()); }
				roomProperties.Add("flagCapturesDropBothFlags", g.flagCapturesDropBothFlags);

				int totalBasePositions = 0;
				GameObject basePosParent = GameObject.Find("basePos");
				if (basePosParent == null){ basePosParent = GameObject.Find("BasePos"); }
				// Integer halving: 6 children give 3 positions, and Random.Range's exclusive upper
				// bound then picks 1 to 3. With no parent found the range is (1, 1), which returns
				// 1.
				if (basePosParent){ totalBasePositions = basePosParent.transform.childCount / 2; }
				int basePosNum = UnityEngine.Random.Range(1, totalBasePositions + 1);
				roomProperties.Add("basePosNum_red", basePosNum);
				// Both teams get the same position number.
				roomProperties.Add("basePosNum_blue", basePosNum);

				int curFlagPosNum_red = FlagManager.s.GetFlagPosNum(TeamName.Red);
				print("Create Room FlagPosNum Red: " + curFlagPosNum_red);
				int curFlagPosNum_blue = FlagManager.s.GetFlagPosNum(TeamName.Blue);
				print("Create Room FlagPosNum Blue: " + curFlagPosNum_blue);
				roomProperties.Add("flagPosNum_red", curFlagPosNum_red);
				roomProperties.Add("flagPosNum_blue", curFlagPosNum_blue);

				if (GameData.s.settings.isSoccarGame) {
					roomProperties.Add("SoccarBallToucher", 0);
				}

				// Only these keys are visible in the lobby room list. The score and flag keys are
				// seen only inside the room.
				string[] exposedPropsForLobby = new List<string>() { "levelName", "roomNicknames", "roomLogins", "maxLevel", "netVersion", "curGameState", "createdByLevel", "timeOfDay", "treesEnabled" }.ToArray();
				roomOptions = new RoomOptions();
				roomOptions.CustomRoomProperties = roomProperties;
				roomOptions.CustomRoomPropertiesForLobby = exposedPropsForLobby;
				// The byte cast wraps values above 255.
				roomOptions.MaxPlayers = (byte)maxPlayers;
			}
			while (PhotonNetwork.room == null){
				attemptingRoomConnectionSecs = Time.time - startTime;
				// The detailed connection state is shown unless it mentions the lobby.
				if (!PhotonNetwork.connectionStateDetailed.ToString().ToLower().Contains("lobby")){
					CanvasGame.s.tInfoCenter.text = "" + PhotonNetwork.connectionStateDetailed;
				}
				if (Time.time - startTime > attemptingRoomConnectionTimeout){
					CanvasGame.s.tInfoCenter.text = "Unable to connect";
					LeaveRoom();
					yield break;
				}

				// Each pass while disconnected starts a fresh connection attempt with the game
				// version.
				if (!PhotonNetwork.connected){
					print("Not Connected...");
					PhotonNetwork.ConnectUsingSettings(Game.gameVersion);
					CanvasGame.s.tInfoCenter.text += "Reconnecting to Photon...";
				}else if (PhotonNetwork.room == null) {
					if (GameData.s.choices.isHost) {
						bool result = PhotonNetwork.CreateRoom(GameData.s.choices.chosenRoomName, roomOptions, TypedLobby.Default);
						print("CreateRoom result=" + result);
						// A successful CreateRoom leaves the first loop at once, because the room
						// object may not exist yet; the second loop waits for it.
						if (result){
							break;//wait for OnCreatedRoom
						}
					}else{
						// Checked every frame, so the join goes out as soon as the client is
						// ready.
						while (!PhotonNetwork.connectedAndReady){
							yield return null;//sleep until we are connected and ready
						}
						// The JoinRoom result is not checked. A failed join leaves the room null,
						// so the loop tries again a second later.
						PhotonNetwork.JoinRoom(GameData.s.choices.chosenRoomName);
					}
				}
				yield return new WaitForSeconds(1);
			}

			while (!enteredRoom){
				string hostTxt = (GameData.s.choices.isHost) ? "OnCreatedRoom" : "OnJoinedRoom";
				print("Waiting for " + hostTxt);
				print("Connection State:" + PhotonNetwork.connectionStateDetailed + "  Time:" + (Time.time - startTime));

				if (PhotonNetwork.room != null && PhotonNetwork.connectionState == ConnectionState.Connected){
					print("Forcing OnJoinedRoom()..");
					OnJoinedRoom();
					break;
				}
				yield return new WaitForSeconds(1);
			}
			CanvasGame.s.tInfoCenter.text = "";
		}

		#region StartGame
		public virtual void startClient(string chooseTeamName){
			// Without a garage, the team choice decides the vehicle: blue uses car 1 and red uses
			// car 2, whatever the case of the team name.
			chooseTeamName = chooseTeamName.ToLower();
			// A forced team-to-vehicle rule, or no garage with no car chosen yet, sets the car
			// from the team.
			if (assignEntityChoiceByTeamChoice || (!GameData.s.settings.hasGarage && Game.chosenCarNum == 0)){
				Game.chosenCarNum = (chooseTeamName == "blue") ? 1:2;
            }
            print("startClient()  chooseTeamName=" + chooseTeamName);
			myProps = new ExitGames.Client.Photon.Hashtable();

			// Numbers go out as strings, and readers parse them, as GetWeakerTeam does with xp.
			myProps.Add("teamName", chooseTeamName);//team
			myProps.Add("xpEarned", "0");//xp
			myProps.Add("killsWon", "0");//kWon
			if (GameData.s.settings.isSoccarGame){
				myProps.Add("goalsWon", "0");
			}
			myProps.Add("flagsWon", "0");//fWon
			myProps.Add("xp", "" + phpLogin.curXP);//xp
			// Uses the typed login if there is one, and otherwise the IP-based login, with ""
			// instead of null.
			myProps.Add("login", (phpLogin.formLogin.Length > 0 ? phpLogin.formLogin : phpLogin.loggedWithIP) ?? "");
			myProps.Add("nickname", phpLogin.formNickname??"");
			myProps.Add("upgrades", phpLogin.getUpgradesTxt());
			myProps.Add("drivingCarID", "0");//drivingCarID
			myProps.Add("chosenCarNum", "" + Game.chosenCarNum);
			myProps.Add("isBot", "0");
			if (MTAvatar.prefName.Length > 0){
				myProps.Add("avatarConfig", PlayerPrefs.GetString(MTAvatar.prefName));
			}
			if (Game.isMultiplayer){
				PhotonNetwork.player.SetCustomProperties(myProps);
				// The networked player appears 20 units behind and 20 above the main camera, in
				// interest group 0.
				PhotonNetwork.Instantiate(playerPrefab.name, cam.transform.position - cam.transform.forward * 20 + cam.transform.up * 20, cam.transform.rotation, 0);
			}
			if (CanvasGame.s){CanvasGame.s.init();}
			
			// The team must be assigned before drivingCar and curEntity are read below.
			g.client.assignTeam(chooseTeamName, true);
			car = g.client.drivingCar;
			// Jets start on their aircraft carrier. Other entities are placed at a copy held in a
			// new GameObject: the entity's own transform in single player, or its home base spawn
			// point in multiplayer.
			if (car && car.pentityType == PentityType.Jet){
				car.jetParams.aircraftCarrier.init(car);
			}else{
				Transform spawnTF;
				if (Game.isSinglePlayer){
					spawnTF = new GameObject("spawnTF").transform;
					spawnTF.match(g.client.curEntity.tf);
					g.client.curEntity.initPos(spawnTF);
				}else{
					spawnTF = new GameObject("spawnTF").transform;
					spawnTF.match(g.client.curEntity.homeBase.spawnTF);
					g.client.curEntity.initPos(spawnTF);
				}
			}
			g.client.curEntity.stopFreezeMode();
			if (g.client.isInCar){
				CanvasGame.s.carDash.SetActive(g.client.isInCar);
				//have to reinit carcam
				if (!g.client.curEntity.carCam || !g.client.curEntity.carCam.inited){ 
					g.client.curEntity.carCam = g.client.curEntity.tf.GetComponent<CarCam>();
					g.client.curEntity.carCam.init();
					g.client.curEntity.carCam.startCam();//force cam switch to cararm for the new client car
				}
			}

			assignEnemiesOfLocalPlayer();
			// startCountdown measures elapsed time from here on the master client.
			g.startTime = Time.time;

			// Single player returns here, before any room property is touched.
			if (Game.isSinglePlayer) { return; }

			// The master client sets the round length (shorter in the editor), publishes it, and
			// starts the clock.
			if (PhotonNetwork.isMasterClient){
				g.curTimeLeft = Application.isEditor ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;
				g.beganTimeLeft = Application.isEditor ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;
				PhotonNetwork.room.CustomProperties["curTimeLeft"] = g.curTimeLeft;
				print("UPDATE Time Room Prop");
				PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
				startClock();
			}else{
				if (PhotonNetwork.room.CustomProperties["curTimeLeft"] != null){
					// Read as a double, because curTimeLeft is always stored as a double in room
					// properties.
					g.beganTimeLeft = (double)PhotonNetwork.room.CustomProperties["curTimeLeft"];

				}else{
					g.beganTimeLeft = Application.isEditor ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;
				}
				g.curTimeLeft = g.beganTimeLeft;
				g.teamBlueKills = (int)PhotonNetwork.room.CustomProperties["blueKills"];
				g.teamRedKills = (int)PhotonNetwork.room.CustomProperties["redKills"];
				if (GameData.s.settings.isSoccarGame){
					g.teamBlueGoals = (int)PhotonNetwork.room.CustomProperties["blueGoals"];
					g.teamRedGoals = (int)PhotonNetwork.room.CustomProperties["redGoals"];
				}
				g.teamBlueFlags = (int)PhotonNetwork.room.CustomProperties["blueFlags"];
				g.teamRedFlags = (int)PhotonNetwork.room.CustomProperties["redFlags"];
				if (uSky.uSkyTimeManager.s){ uSky.uSkyTimeManager.s.setTime((float)PhotonNetwork.room.CustomProperties["timeOfDay"]); }
                g.updateTeamStats();

				print("JOING MODE: room CustomProperties: GameState: " + (GameState)PhotonNetwork.room.CustomProperties["curGameState"]);
				// A joiner starts the clock only during Battle. A room still in Nothing makes the
				// player leave. Any other state is applied, and in Results the ranked list is
				// built so the results screen has data.
				if ((GameState)PhotonNetwork.room.CustomProperties["curGameState"] == GameState.Battle){
					startClock();
				}else{
					GameState curRoomMode = (GameState)PhotonNetwork.room.CustomProperties["curGameState"];
					print("curRoomMode=" + curRoomMode);
					if (curRoomMode == GameState.Nothing){
						print("WARNING ROOM MODE IS NOTHING!");
						LeaveRoom();
					}
					else{
                        StartCoroutine(g.setGameState((GameState)PhotonNetwork.room.CustomProperties["curGameState"]));
						if (g.gameState == GameState.Results){
							sortThePlayerList();
						}
					}
				}
			}

			print("PhotonNetwork.room.PlayerCount=" + PhotonNetwork.room.PlayerCount);
			// A player alone in the room gets bots.
			if (botManager && PhotonNetwork.room.PlayerCount <= 1){
				print("startClient() > PhotonNetwork.room.PlayerCount<=1 so spawnBots()");
				botManager.startSpawnBots();
			}
		}

		/// <summary>
		/// Scans every PlayerEntity in the scene and marks each player other than the local client,
		/// so the check runs both at game start and again after the client spawns.
		/// </summary>
		void assignEnemiesOfLocalPlayer(){
			PlayerEntity[] allPlayerEntities = FindObjectsOfType<PlayerEntity>();
			foreach (PlayerEntity pcar in allPlayerEntities){
				Player p = pcar.player;
				if (p && p != g.client){
					p.assignIsEnemy();
				}
			}
		}

		/// <summary>
		/// Defend mode and the optimizer are set up for every mode. Flag rules, base placement, the
		/// single-player first round and OnGameStarted apply only to Arena.
		/// </summary>
		public virtual void startGame(){
			print("GameManager:StartGame");
			if (Game.playMode == PlayMode.Defend){
				GameManagerDefend.s.startGame();
			}
			assignEnemiesOfLocalPlayer();
			Optimizer opt = GetComponent<Optimizer>();
			if (opt){opt.startOptimizer();}

			if (Game.playMode != PlayMode.Arena) { return; }
			if (Game.isMultiplayer && PhotonNetwork.room.CustomProperties["flagCapturesDropBothFlags"] != null){
				g.flagCapturesDropBothFlags = (bool)PhotonNetwork.room.CustomProperties["flagCapturesDropBothFlags"];
            }
			// Room base positions are used only when the scene has the first blue marker object.
			if (Game.isMultiplayer && PhotonNetwork.room.CustomProperties["basePosNum_red"] != null && GameObject.Find("BaseTeam-blue-pos1") != null){
				basePosNum_red = (int)PhotonNetwork.room.CustomProperties["basePosNum_red"];
				basePosNum_blue = (int)PhotonNetwork.room.CustomProperties["basePosNum_blue"];
			}
            if (basePosNum_red > 0 || basePosNum_blue > 0){
                // Markers are found by name from the number. For example, position 2 uses
                // "BaseTeam-blue-pos2".
                Base.blue.tf.position = GameObject.Find("BaseTeam-blue-pos" + basePosNum_blue).transform.position;
                Base.blue.tf.rotation = GameObject.Find("BaseTeam-blue-pos" + basePosNum_blue).transform.rotation;
                Base.red.tf.position = GameObject.Find("BaseTeam-red-pos" + basePosNum_blue).transform.position;
                Base.red.tf.rotation = GameObject.Find("BaseTeam-red-pos" + basePosNum_blue).transform.rotation;
            }

            if (Game.isSinglePlayer){
				g.startFirstRound();
			}

			OnGameStarted.Invoke();
		}

		#endregion


		Coroutine slowPhotonUpdateCoroutine;
		/// <summary>
		/// Each call starts another countdown. The slow update is guarded by its stored Coroutine,
		/// so only one runs.
		/// </summary>
		public void startClock(){
			StartCoroutine(startCountdown());
			if (slowPhotonUpdateCoroutine == null){ slowPhotonUpdateCoroutine = StartCoroutine(slowPhotonUpdate()); }
		}

		/// <summary>
		/// Loops once a second while connected, acting only during Battle. Example: a client idle
		/// for 185 s gets CeilToInt(180 + 10 − 185) = 5 and sees "logged out in:5"; at 190 s the
		/// value reaches 0 and LeaveRoom runs. Other humans idle for more than 190 s are kicked.
		/// </summary>
		private IEnumerator slowPhotonUpdate(){
			while (PhotonNetwork.connected){
				if (g.gameState == GameState.Battle){
					if (PhotonNetwork.room != null){
						if (g.client && Time.time - g.client.timeOfLastActivity > inactivityLogout){
							logoutCountdown = Mathf.CeilToInt(inactivityLogout + 10 - (Time.time - g.client.timeOfLastActivity));
							if (logoutCountdown != prevLogoutCountdown){
								if (logoutCountdown > 0){
									g.informBottom("[INACTIVE] You will be logged out in:" + logoutCountdown, 2);
								}else{
									LeaveRoom();
								}
								prevLogoutCountdown = logoutCountdown;
							}
						}

						Player[] otherHumanPlayers = g.getOtherHumanPlayers().ToArray();
						foreach (Player p in otherHumanPlayers){
							if (Time.time - p.timeOfLastActivity > inactivityLogout + 10){
								p.netPlayer.kickPlayer();
							}
						}
					}else{
						db.p("WARNING:  PhotonNetwork.room is NULL!");
					}
				}
				yield return new WaitForSeconds(1);
			}
			// Reached after the connection drops. A cause set by the Photon failure callbacks is
			// kept, and the generic text is used only when none was set.
			if (Game.isMultiplayer && PhotonNetwork.room == null){
				print("WARNING:  PhotonNetwork.room is NULL!");
				if (phpLogin.disconnectCause.Length == 0){
					phpLogin.disconnectCause = "Lost Room Connection";
				}
				LeaveRoom();
			}
		}

		public bool countingToNextRound{get;private set;}
		public void startCountdownToNextCarRound(){
			StartCoroutine(countdownToNextCarRound());
		}
		/// <summary>
		/// Waits for the local client in 1-second steps, freezes its car, counts 3-2-1 on screen,
		/// then switches to Battle unless the game is already in Battle or Results. Every bot car
		/// in BotManager.s is unfrozen as well, so BotManager.s must exist here.
		/// </summary>
		private IEnumerator countdownToNextCarRound(){
			print("countdownToNextCarRound");
			countingToNextRound = true;
			while (!g.hasClient){
				yield return new WaitForSeconds(1);
			}
			g.client.drivingCar.startFreezeMode();
			g.carCam.moveCamToCar();
			int cCountdown = 3;
			Audio.Play(sndCountGetReady, sndCountGetReadyVol);
            while (cCountdown>0){
				CanvasGame.s.tInfoCenter.text = "" + cCountdown;
				yield return new WaitForSeconds(1);
				cCountdown--;
			}
			countingToNextRound = false;
			CanvasGame.s.tInfoCenter.text = "";
			if (g.gameState != GameState.Battle && g.gameState != GameState.Results){ g.startGameState(GameState.Battle); }
			g.client.drivingCar.stopFreezeMode();
			foreach(Player bot in BotManager.s.bots){
				bot.drivingCar.stopFreezeMode();
			}
        }

		/// <summary>
		/// Waits in half-second steps for the local client, starts the first round, then ticks once
		/// a second while in a room. The master computes the time left; for example, beganTimeLeft
		/// 300 and 42.5 s elapsed publish 257.5. Other clients read that value back.
		/// </summary>
		IEnumerator startCountdown(){
			while (!g.hasClient){
				db.p("waiting for client..");
				yield return new WaitForSeconds(.5f);
			}
			g.startFirstRound();

			if (g.client.isInCar){
				g.carCam.moveCamToCar();
			}

			while (PhotonNetwork.connected && PhotonNetwork.room != null){
				if (PhotonNetwork.isMasterClient){
					masterClientIsReady = true;
					g.elapsedTime = (float)(Time.time - g.startTime);
					g.curTimeLeft = g.beganTimeLeft - g.elapsedTime;
					PhotonNetwork.room.CustomProperties["curTimeLeft"] = g.curTimeLeft;
					if (uSky.uSkyTimeManager.s){ PhotonNetwork.room.CustomProperties["timeOfDay"] = uSky.uSkyTimeManager.s.getTime(); }
					PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);//this will call roomPropertyUpdate for all clients
				}else{
					//inherit the time that the room master has
					if (PhotonNetwork.room.CustomProperties["curTimeLeft"] == null){
						print("WARNING: CustomProperties[curTimeLeft]==null !!!  (RESETING to 0.0)");
						PhotonNetwork.room.CustomProperties["curTimeLeft"] = 0.0;
						PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
                    }
					g.curTimeLeft = (double)PhotonNetwork.room.CustomProperties["curTimeLeft"];

					if (g.curTimeLeft > 0){
						masterClientIsReady = true;
					}
				}
				// Ends the round only once: the flag is cleared and the coroutine stops, so a new
				// round needs another startClock.
				if (masterClientIsReady && g.curTimeLeft <= 0){
					CanvasGame.s.txtClock.text = "";
					g.curTimeLeft = 0;
					g.endRound();
					masterClientIsReady = false;
					yield break;
				}
				if (g.curTimeLeft <= 0){
					CanvasGame.s.txtClock.text = "";
				}else{
					CanvasGame.s.txtClock.text = Game.getClockTxt((float)g.curTimeLeft, false);
				}
				g.prevTimeLeft = g.curTimeLeft;
				yield return new WaitForSeconds(1);
			}
		}

        #region app.hasFocus

        /// <summary>
        /// Focus state and the server time at which focus was lost, used by handleLostAppFocus.
        /// </summary>
        private bool appHasFocus = true;
        private double serverTimeOfLostFocus;
        private Coroutine handleLostAppFocusCoroutine;

        /// <summary>
        /// Each loss of focus restarts the watcher, so only one runs. Regaining focus ends it
        /// through appHasFocus.
        /// </summary>
        void OnApplicationFocus(bool hasFocus){
			appHasFocus = hasFocus;
			print("OnApplicationFocus: hasFocus = " + hasFocus);
			if (!appHasFocus) {
				if (handleLostAppFocusCoroutine != null){ StopCoroutine(handleLostAppFocusCoroutine); }
				handleLostAppFocusCoroutine = StartCoroutine(handleLostAppFocus());
			}
		}
		
		/// <summary>
		/// Compares server time every frame. After more than 120 s without focus the player leaves,
		/// except two specific logins, for which only a message is printed.
		/// </summary>
		IEnumerator handleLostAppFocus() {
			serverTimeOfLostFocus = PhotonNetwork.time;
			// PhotonNetwork.time is in seconds, so this limit is 120 seconds.
			float limitInSeconds = 120f;
			while (!appHasFocus) {
				double diff = PhotonNetwork.time - serverTimeOfLostFocus;
				if (diff > limitInSeconds) {

					if (phpLogin.formLogin == "siteadmin" || phpLogin.formLogin == "siteadmin2") {
						print("Normally Kick for Lost Focus, ABORTing because Admin");
                    } else {
						LeaveRoom();
                    }
					yield break;
				}
				yield return null;
			}
		}
		#endregion

		/// <summary>
		/// Runs only on the master client, which non-masters call through this RPC as they leave.
		/// It rebuilds the comma-terminated lists of nicknames with levels (for example "Name
		/// [4],") and logins, then publishes both through lobby-visible room keys.
		/// </summary>
		[PunRPC]
		public void roomNicknames_updateForLobby(){
			if (PhotonNetwork.isMasterClient){
				string nicknames = "";
				string logins = "";
				for (int i = 0; i < PhotonNetwork.playerList.Count(); i++){
					PhotonPlayer p = PhotonNetwork.playerList[i];
					if (p.CustomProperties["nickname"] != null){
						int playerLevel = 0;
						if (p.CustomProperties["xp"] != null){
							playerLevel = Game.calcLevel(int.Parse((string)p.CustomProperties["xp"]));
						}
						nicknames += p.CustomProperties["nickname"] + "  [" + playerLevel + "],";
					}
					if (p.CustomProperties["login"] != null){
						logins += p.CustomProperties["login"] + ",";
					}
				}
				PhotonNetwork.room.CustomProperties["roomNicknames"] = nicknames;
				PhotonNetwork.room.CustomProperties["roomLogins"] = logins;
				print("UPDATE Nicknames for Lobby");
				PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
			}
		}

		/// <summary>
		/// Bot kills matter only in Defend mode, where they are passed to GameManagerDefend.
		/// </summary>
		public void botKill(Player bot, Player playerKilled){
			if (Game.playMode == PlayMode.Defend){
				GameManagerDefend.s.botKill(bot, playerKilled);
			}
		}
		/// <summary>
		/// For example, xp 120 with "Flag" shows "Flag +120xp", and "Kill" shows "+120xp". Each
		/// call schedules its own clear 3.5 s later.
		/// </summary>
		public void informXPEarned(int xp, string informType){
			curInformXP = xp;
			curInformType = informType;
			CanvasGame.s.tXPmsg.text = "+" + curInformXP + "xp";
			if (curInformType != "Kill"){
				CanvasGame.s.tXPmsg.text = curInformType+" " + CanvasGame.s.tXPmsg.text;
			}
			CanvasGame.s.tXPmsg.enabled = true;
			Invoke("clearXPmsg", 3.5f);
		}

		void clearXPmsg(){
			CanvasGame.s.tXPmsg.text = "";
			CanvasGame.s.tXPmsg.enabled = false;
		}

		public virtual int getMyRankPointsEarned(int rankWon){
			return 0;
		}

		/// <summary>
		/// Sorts higher XP earned first: x 50 and y 80 give 30, so y comes before x. Equal values
		/// return 1 instead of 0.
		/// </summary>
		public class PlayerCompare : Comparer<Player>{
			public override int Compare(Player playerX, Player playerY){
				int xP = playerX.getXPearned();
				int yP = playerY.getXPearned();
				int diff = yP - xP;
				if (diff == 0){
					return 1;
				}
				return yP - xP;
			}
		}

		/// <summary>
		/// Remote battle props are read first so the counts are current. The winning team's earned
		/// XP is doubled and then scaled by xpCoef; for example, 40 on the winning side with xpCoef
		/// 1.5 shows "+60"... doubled to 80 first, so "+120". Rows are stored as strings that
		/// showResults parses back.
		/// </summary>
		public virtual void sortThePlayerList(){
			readAllPlayerBattleProps();
			sortedPlayerList = g.getAllPlayers().ToArray();
			winningTeam = g.winningTeam;
			Array.Sort(sortedPlayerList, new PlayerCompare());

			sortedPlayerListResults = new ExitGames.Client.Photon.Hashtable[sortedPlayerList.Length];
			int i = 0;
			foreach (Player p in sortedPlayerList){
				if (sortedPlayerListResults[i] == null){
					int playerXP = p.curXP;
					int xpEarned = p.getXPearned();
					if (p.teamName == g.winningTeam) { xpEarned *= 2; }

					string nickname = p.nickname;
					string flagsWon = "" + p.flagsWon;
					string killsWon = "" + p.killsWon;
					string goalsWon = "" + p.goalsWon;
					string xpAdded = "+" + Mathf.FloorToInt(xpEarned * Game.xpCoef);
					string totalXP = "" + playerXP;
					string level = "" + Game.calcLevel(playerXP);

					sortedPlayerListResults[i] = new ExitGames.Client.Photon.Hashtable();
					sortedPlayerListResults[i]["name"] = nickname;
					sortedPlayerListResults[i]["flags"] = flagsWon;
					sortedPlayerListResults[i]["kills"] = killsWon;
					sortedPlayerListResults[i]["goals"] = goalsWon;
					sortedPlayerListResults[i]["xp"] = xpAdded;
					sortedPlayerListResults[i]["total"] = totalXP;
					sortedPlayerListResults[i]["level"] = level;
					sortedPlayerListResults[i]["teamName"] = p.teamName;
					sortedPlayerListResults[i]["isClient"] = p && p.isClient;
				}
				i++;
			}
		}

		/// <summary>
		/// The leavingRoom flag makes every later call return at once. The client's XP save starts
		/// before the player object is destroyed and the room is left. The scene change then waits
		/// in a coroutine for the save to finish.
		/// </summary>
		public void LeaveRoom(bool doSwitchTeam = false){
			print("gameManager.LeaveRoom()");
			if (!enabled){ return; }
			if (leavingRoom) { return; }
			leavingRoom = true;
			print("leavingRoom="+leavingRoom);
			if (g.hasClient){
				g.saveClientXP();
			}
			if (PhotonNetwork.room != null){
				if (g.client){g.client.selfDestruct("Departed!");}
				if (!PhotonNetwork.isMasterClient){
					//tell the master client to remove my name..  (kinda hacky)
					photonView.RPC("roomNicknames_updateForLobby", PhotonTargets.MasterClient);
				}
				// A team switch comes back to this room, which stays while others are in it: then it is joined, not created.
				if (doSwitchTeam){ GameData.s.choices.isHost = PhotonNetwork.room.PlayerCount <= 1; }
				PhotonNetwork.LeaveRoom();
			}
			PhotonNetwork.SendMonoMessageTargets = null;
			print("RESETING SendMonoMessageTargets to NULL");
			//destroy the stream bundle that has been spunoff
			if (GameObject.Find("StreamBundle")){
				GameObject.Find("StreamBundle").GetComponent<StreamBundle>().kill();
			}
			if (doSwitchTeam){
				StartCoroutine(switchTeam());
			}else{
				StartCoroutine(gotoLobby());
			}
		}
		/// <summary>
		/// Waits for the XP save and for Photon to leave the room, then reloads the current scene
		/// by build index so the player rejoins.
		/// </summary>
		IEnumerator switchTeam(){
			print("savingData...");
			while (g.savingData){
				yield return null;
			}
			print("leaving room..");
			while (PhotonNetwork.inRoom){
				yield return null;
			}
			print("Switch Team!");
			int curSceneIndex = SceneManager.GetActiveScene().buildIndex;
			SceneManager.LoadScene(curSceneIndex);
		}
		/// <summary>
		/// Waits for the XP save to finish before loading the lobby.
		/// </summary>
		IEnumerator gotoLobby(){
			print("savingData...");
			while (g.savingData){
				yield return null;
			}
			print("Loading Lobby..");
			SceneManager.LoadScene("Lobby");
		}

		public override void OnDisconnectedFromPhoton(){
			print("OnDisconnectedFromPhoton");
			LeaveRoom();
			PhotonNetwork.SendMonoMessageTargets = null;
			print("RESETING SendMonoMessageTargets to NULL");
		}

		/// <summary>
		/// Both failure callbacks record a cause, and slowPhotonUpdate then keeps it instead of its
		/// own text.
		/// </summary>
		public override void OnFailedToConnectToPhoton(DisconnectCause cause){
			phpLogin.disconnectCause = "FailedToConnect: "+cause;
			print("OnFailedToConnectToPhoton: "+cause);
		}
		public override void OnConnectionFail(DisconnectCause cause){
			phpLogin.disconnectCause = "ConnectionFail: " + cause;
			print("OnConnectionFail: " + cause);
		}

		/// <summary>
		/// Does nothing when disabled or in single player. Otherwise it sends the whole table, not
		/// just the changed key.
		/// </summary>
		public void setMyCustomProp(string propName, string propValue){
			if (!enabled || Game.isSinglePlayer) { return; }
			myProps[propName] = propValue;
			PhotonNetwork.player.SetCustomProperties(myProps);
		}

		/// <summary>
		/// Skips the local client, whose values are already local, and any player without a
		/// netPlayer.
		/// </summary>
		public void readAllPlayerBattleProps(){
			Player[] allPlayers = g.getAllPlayers().ToArray();
			foreach (Player p in allPlayers){
				if ( !p.isClient && p.netPlayer ){
					p.netPlayer.readBattleResultProps();
				}
			}
		}

		public void resetAllPlayerBattleProps(){
			Player[] allPlayers = g.getAllPlayers().ToArray();
			foreach (Player p in allPlayers){
				resetMyBattleProps(p);
			}
		}

		/// <summary>
		/// Local counters are zeroed for every player. Only the local client also clears
		/// savedClientXP and republishes zeroed counters to Photon.
		/// </summary>
		private void resetMyBattleProps(Player player){
			player.resetXPearned();
			player.killsWon = 0;
			player.flagsWon = 0;
			player.goalsWon = 0;
			if (player.isClient){
				player.savedClientXP = false;
				myProps["xpEarned"] = "0";//xp
				myProps["killsWon"] = "0";//kWon
				if (GameData.s.settings.isSoccarGame){
					myProps["goalsWon"] = "0";
				}
				myProps["flagsWon"] = "0";//fWon
				PhotonNetwork.player.SetCustomProperties(myProps);
				print("*** resetMyProps ***");
			}
		}

		/// <summary>
		/// Sends only when the value changes. The key must already hold an int, because the cast
		/// runs before the comparison.
		/// </summary>
		public void setMyRoomProp(string propName, int propValue){
			if ((int)PhotonNetwork.room.CustomProperties[propName] != propValue){
				PhotonNetwork.room.CustomProperties[propName] = propValue;
				PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
			}
		}

		public void doShowResults(string resultsMsg){
			StartCoroutine(showResults(resultsMsg));
		}
		/// <summary>
		/// Tints the message by winning team, builds one row per ranked player, counts down
		/// waitBetweenRounds seconds, then clears the rows and starts the next round. Total XP is
		/// shown in thousands: "25400" with xpCoef 1 rounds to 25, shown as 25 followed by "k".
		/// </summary>
		public IEnumerator showResults(string resultsMsg){
			if (sortedPlayerListResults == null){ yield return null; }
			ResultsScreen.s.mainPanel.SetActive(true);

			if (String.Equals(g.winningTeam, "red")){
				ResultsScreen.s.resultsMsgTxt.color = clr_brightRed;
			}else if (String.Equals(g.winningTeam, "blue")){
				ResultsScreen.s.resultsMsgTxt.color = clr_brightBlue;
			}else { ResultsScreen.s.resultsMsgTxt.color = Color.white; }
			ResultsScreen.s.resultsMsgTxt.text = resultsMsg;
			for (int i = 0; i < sortedPlayerListResults.Length; i++){
				string nickname = (string)sortedPlayerListResults[i]["name"];
				string flagsWon = (string)sortedPlayerListResults[i]["flags"];
				string killsWon = (string)sortedPlayerListResults[i]["kills"];
				string goalsWon = (string)sortedPlayerListResults[i]["goals"];
				string xpAdded = (string)sortedPlayerListResults[i]["xp"];
				string totalXP = "" + mgExtensions.Commas(Mathf.RoundToInt(int.Parse((string)sortedPlayerListResults[i]["total"]) * .001f * Game.xpCoef)) + "k";
				string level = (string)sortedPlayerListResults[i]["level"];
				string teamName = (string)sortedPlayerListResults[i]["teamName"];
				bool isClient = (bool)sortedPlayerListResults[i]["isClient"];
				
				// The flags column is blanked outside Capture the Flag.
				if (Game.arenaMode != ArenaMode.CaptureTheFlag) { flagsWon = ""; }
				// Any team name other than "red" gets the blue color.
				Color clr = (teamName == "red") ? GameData.s.settings.colorTeamRed : GameData.s.settings.colorTeamBlue;
				Sprite flagSpr = null;

				GameObject newResult = Instantiate(ResultsScreen.s.playerResultPrefab);
				if (flagSpr != null){
					newResult.transform.Find("Image_Flag").GetComponent<Image>().sprite = flagSpr;
				}
				newResult.transform.Find("Text_Rank").GetComponent<Text>().text = (i + 1) + ".";
				newResult.transform.Find("Text_Rank").GetComponent<Text>().color = clr;
				newResult.transform.Find("Text_Name").GetComponent<Text>().text = nickname;
				newResult.transform.Find("Text_Name").GetComponent<Text>().color = clr;
				if (Game.arenaMode == ArenaMode.CaptureTheFlag){
					newResult.transform.Find("Text_Flags").GetComponent<Text>().text = flagsWon;
					newResult.transform.Find("Text_Flags").GetComponent<Text>().color = clr;
				}else if (GameData.s.settings.isSoccarGame){
					newResult.transform.Find("Text_Goals").GetComponent<Text>().text = goalsWon;
					newResult.transform.Find("Text_Goals").GetComponent<Text>().color = clr;
				}
				newResult.transform.Find("Text_Kills").GetComponent<Text>().text = killsWon;
				newResult.transform.Find("Text_Kills").GetComponent<Text>().color = clr;
				// int.Parse accepts the leading "+" stored by sortThePlayerList.
				int xpEarnedInt = Mathf.FloorToInt(int.Parse(xpAdded));
				newResult.transform.Find("Text_XP").GetComponent<Text>().text = mgExtensions.Commas(xpEarnedInt);
				newResult.transform.Find("Text_XP").GetComponent<Text>().color = clr;
				newResult.transform.Find("Text_XPTotal").GetComponent<Text>().text = totalXP;
				newResult.transform.Find("Text_XPTotal").GetComponent<Text>().color = clr;
				newResult.transform.Find("Text_Level").GetComponent<Text>().text = level;
				newResult.transform.Find("Text_Level").GetComponent<Text>().color = clr;
				newResult.transform.SetParent(ResultsScreen.s.playerResultsParentTF, false);
				// The local player's row pulses.
				if (isClient){
					newResult.AddComponent<PulseImageColor>();
				}
			}
			float countdownToNextRound = GameData.s.settings.waitBetweenRounds;
			while (countdownToNextRound > 0){
				ResultsScreen.s.countdownTxt.text = "Next Round In: " + countdownToNextRound+" seconds...";
				yield return new WaitForSeconds(1);
				countdownToNextRound--;
			}
			ResultsScreen.s.countdownTxt.text = "";

			//turn of the fireworks
			if (g.winningBase){
				g.winningBase.transform.Find("Fireworks").GetComponent<FinishBox>().reset();
			}

			ResultsScreen.s.playerResultsParentTF.DestroyChildren();
			ResultsScreen.s.mainPanel.SetActive(false);
			g.beginNextRound();
		}

        public virtual void finish(){

        }

		float timeOfPrevClientWonFlag;
		
		/// <summary>
		/// Ignored during Results, and within 5 s of the previous capture. Otherwise it tells other
		/// clients, updates team flags, and rewards XP. Example: flagWinBonusCoef 10 and 3 enemies
		/// give 40; times distance coefficient 0.01, base distance 200 and map coefficient 1 gives
		/// 80; times earnXPcoef 1.5 gives 120.
		/// </summary>
		public void ClientWonFlag(){
			if (g.gameState == GameState.Results){
				db.log("IGNORING: flagWon from client because GameState==Results");
				return;
			}
			if (Time.time-timeOfPrevClientWonFlag<5){ db.log("ABORTED FlagWon too fast!"); return; }
			timeOfPrevClientWonFlag = Time.time;
			string flagMsg = g.client.nickname + " captured the flag!";
			if (Game.isMultiplayer){
				db.log("Client SENDING flagWon to Others..");
				g.client.netPlayer.photonView.RPC("RPCflagWon", PhotonTargets.Others, g.client.photonID, flagMsg);
			}
			g.inform(flagMsg, 5);
			g.winningTeam = g.client.teamName;
			g.flagCaptured(g.client.curEntity);
			if (g.winningTeam == "red") { g.teamRedFlags++; } else if (g.winningTeam == "blue") { g.teamBlueFlags++; }
			g.updateTeamStats();
			setMyCustomProp("flagsWon", "" + g.client.flagsWon);
			int numEnemies = g.getTeamEnemies(g.client).Length;
			if (BotManager.s && BotManager.s.bots != null && BotManager.s.bots.Count > 0){
				// With bots in the room, the enemy count is clamped to between 1 and bots/4.
				// Example: 8 bots cap it at 2, fewer than 8 at 1.
				numEnemies = Mathf.Clamp(numEnemies, 1, Mathf.Max(1, Mathf.FloorToInt(BotManager.s.bots.Count / 4.0f)));
			}
			int flagXPReward = Mathf.FloorToInt(GameData.s.settings.flagWinBonusCoef * (numEnemies + 1));
			flagXPReward = Mathf.RoundToInt(flagXPReward * GameData.s.settings.distBetweenBasesFlagWinBonusCoef * g.distBetweenBases * GameData.s.curMapInfo.flagXPRewardCoef);
			flagXPReward = Mathf.RoundToInt(flagXPReward * GameData.s.settings.earnXPcoef);
			g.client.addXPearned(flagXPReward);

			informXPEarned(Mathf.FloorToInt(flagXPReward*Game.xpCoef), "Flag");
			// Damage counting restarts after each capture.
			g.client.damageICausedSinceCapture = 0.0f;

			if (GameData.s.settings.targetSponsor== Sponsor.CrazyGames){
				CrazyEvents.Instance.HappyTime();
			}
		}

		/// <summary>
		/// Acts only on the master client, and only when the room still records the dropping
		/// player's Photon ID as that flag's owner.
		/// </summary>
		public void UpdateRoomPropDropFlag(Player droppingPlayer,string flagName)
        {
			if (droppingPlayer && PhotonNetwork.isMasterClient && (string)PhotonNetwork.room.CustomProperties["flagOwner_" + flagName] == droppingPlayer.photonID.ToString()){
				db.log(flagName + " MASTERCLIENT: UpdateRoomPropDropFlag()");
				updateRoomPropFlagOwner(flagName, null);
			}
		}

		/// <summary>
		/// flagName builds the key, such as "flagOwner_red". The value is the holder's Photon ID as
		/// a string, or "" when no one holds the flag. The whole table is republished.
		/// </summary>
		public void updateRoomPropFlagOwner(string flagName,Player grabPlayer){
			db.log("I am MASTERCLIENT: "+flagName + " updateRoomPropFlagOwner: "+grabPlayer?.nickname);
			if (grabPlayer){
				print("grabPlayer: " + grabPlayer.nickname + ":" + grabPlayer.photonID);
				PhotonNetwork.room.CustomProperties["flagOwner_" + flagName] = grabPlayer.photonID.ToString();
			}else{
				PhotonNetwork.room.CustomProperties["flagOwner_" + flagName] = "";
			}

			//register properties..
			db.log(">>>> PhotonNetwork.room.SetCustomProperties <<<<");
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);//this will call roomPropertyUpdate for all clients
		}

		private string prev_flagOwner_blue = "";
		private string prev_flagOwner_red = "";
		/// <summary>
		/// Compares the owner keys with the last values seen and returns when neither changed. This
		/// handler only logs the move and records the new owners; it changes no flag state.
		/// </summary>
		public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable props)
		{
			string flagOwner_blue = props["flagOwner_blue"].ToString();
			string flagOwner_red = props["flagOwner_red"].ToString();

			if (flagOwner_red == prev_flagOwner_red && flagOwner_blue == prev_flagOwner_blue){
				return;
			}

			string curFlagBlueHolder = FlagManager.s.flagBlue.ownerPentity?.player.nickname;
			string curFlagRedHolder = FlagManager.s.flagRed.ownerPentity?.player.nickname;

			db.log("A Flag Owner Changed!");
			if (flagOwner_blue.Length > 0){
				Player p = g.getPlayerWithPhotonID(int.Parse(flagOwner_blue));
				if (flagOwner_blue != prev_flagOwner_blue){
					db.log("Blue Flag moving from " + curFlagBlueHolder + " to: " + p?.nickname);
				}
			}
			if (flagOwner_red.Length > 0){
				Player p = g.getPlayerWithPhotonID(int.Parse(flagOwner_red));
				if (flagOwner_red != prev_flagOwner_red){
					db.log("Red Flag moving from " + curFlagRedHolder + " to: " + p?.nickname);
				}
			}

			prev_flagOwner_blue = flagOwner_blue;
			prev_flagOwner_red = flagOwner_red;
		}
	}
}
