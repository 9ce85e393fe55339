/*
 * Runs as the scene-wide singleton (s) that holds match settings and per-round state and drives
 * the game-state machine. Awake captures the camera, frame rate, water level, music and screen
 * resolutions. Gameplay code then calls startFirstRound, endRound, beginNextRound, addTeamKill,
 * addTeamGoal or flagCaptured, which update team counters through updateTeamStats and switch state
 * through setGameState. The Results state picks the winner and calls saveClientXP, which runs
 * through updateAndSaveClientXP and startSavePlayerData into either PlayerPrefs or an HTTP post,
 * with an optional callback fired once saving ends. The remaining members are player lookups,
 * message and damage-text coroutines, cursor control and small helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace Zalritor {
	public class Game : MonoBehaviour {
		public static bool isWebBuild = false;
		public bool allowMusicInEditor = true;
		public bool maxFramerateInEditor = true;

		/// <summary>
		/// Starts with an empty delegate, so setGameState can invoke it with no null check even
		/// when nobody has subscribed.
		/// </summary>
		public static System.Action<GameState> OnGameStateChanged = delegate(GameState a){};

		[System.NonSerialized] public UnityEvent OnTeamStatsChanged = new UnityEvent();

		public class OtherPlayerEvent: UnityEvent<Player> {};
		[System.NonSerialized] public OtherPlayerEvent
			OnOtherPlayerAdded = new OtherPlayerEvent(),
			OnOtherPlayerRemoved = new OtherPlayerEvent();

		public static bool inEditorTestMapMode = false;
		public static bool isSinglePlayer = false;
		public static string returnToLobbyState = "";
		/// <summary>
		/// Multiplier applied to experience earned.
		/// </summary>
		public static float xpCoef = 1;
		public static bool chatEnabled = true;
		public static bool carPickupEnabled = false;
		/// <summary>
		/// Map number derived in Awake as the loaded scene index minus offsetLevelNum.
		/// </summary>
		public static int curMapLevelNum = 0;
		public static string gameVersion, displayVersion;
		public static string login = "";
		public static int curRank = 0;
		public static int totalRacers = 6;
		public static bool netOff = false;
		public static bool upgradesEnabled = true;
		public static int chosenCarNum = 0;
		public static int curPlayerLevel = 0;
		public static float playerOptimizeDist = 0;
		public static int qualityLevel = 5;
		public static int chosenPhase = 1;
		/// <summary>
		/// Number of non-map scenes that come before the first map in the build order. Awake resets
		/// it to 2 or 1, depending on whether the settings include a garage.
		/// </summary>
		public static int offsetLevelNum = 2;
		public static int mainMenuNum = 1;
		public static float maxDistToTrack = 250;
		public static float xpEarnedForKillingFlagHolderCoef = 2;
		public static bool curChoiceLocked = false;
		public static bool hasPressedJump = false;
		[System.NonSerialized] public static int rankCount = 0;

		public delegate void SavedXPCallback();

		/// <summary>
		/// Upgrade slot indices 0 to 6. totalUpgrades is the number of slots, so the last valid
		/// index is totalUpgrades - 1.
		/// </summary>
		public static int totalUpgrades = 7;
		public static int kSpeed = 0;
		public static int kGunDamage = 1;
		public static int kGunRecharge = 2;
		public static int kShield = 3;
		public static int kShieldRecharge = 4;
		public static int kTurbo = 5;
		public static int kTurboRecharge = 6;

		public static Game s;

		//=================== Game Modes: ====================
		public static int kPhaseFinishFirst = 1;
		/// <summary>
		/// Values compared against chosenPhase, for example in the Racing state, where
		/// kPhaseFreeRoam hides the clock and rank text.
		/// </summary>
		public static int kPhaseKillAll = 2;
		public static int kPhaseKillBoss = 3;
		public static int kPhaseFreeRoam = 4;
		//==============================================================

		[System.NonSerialized] public GameObject editorTestPlayerObj;
		public bool startInEditorTestMapMode;
		[System.NonSerialized] public bool isChatFocused = false;

		[System.NonSerialized] public Camera cam;
		/// <summary>
		/// Last frame rate pushed to Application, which lets OnValidate detect an inspector edit of
		/// _targetFrameRate.
		/// </summary>
		private int prevTargetFrameRate = 0;
		public int _targetFrameRate = 60;
		public int targetFrameRate {
			get {
				return _targetFrameRate;
			}
			// The setter is the single place that applies a new cap to Application and records it
			// as applied.
			set {
				_targetFrameRate = value;
				prevTargetFrameRate = value;
				Application.targetFrameRate = _targetFrameRate;
			}
		}

		/// <summary>
		/// Unity calls this in the editor when inspector values change. Routing the new value
		/// through the property applies it to the running application at once.
		/// </summary>
		void OnValidate() {
			if (_targetFrameRate != prevTargetFrameRate) {
				targetFrameRate = _targetFrameRate;
				prevTargetFrameRate = targetFrameRate;
			}
		}

		/// <summary>
		/// Derived from isSinglePlayer, so setting isSinglePlayer is the only way to switch between
		/// the two modes.
		/// </summary>
		public static bool isMultiplayer { get {
			return !isSinglePlayer;
		}}

		/// <summary>
		/// Straight-line distance between the blue and red base positions. Both bases must exist
		/// when this is read.
		/// </summary>
		public float distBetweenBases { get {
			return Vector3.Distance(Base.blue.pos, Base.red.pos);
		}}

		public bool hasSculptableTerrain;
		public Resolution[] screenResolutions;
		public Transform assignWaterY;
		[System.NonSerialized]
		public GameManager gameManager;
		[System.NonSerialized] public GameObject winningBase;
		[System.NonSerialized] public bool isInGarage;
		[System.NonSerialized] public bool isInLobby;
		[System.NonSerialized] public Vector2 screenCenter;
		public bool isSlowerOffroad, jetsCanGrabFlag;
		public float superTurboCoef = 1.2f;
		public float carHandlingCoef = 1;
		public float slowerOffroadCoef = 0.995f;
		public bool carsCanGrabFlag = true;

		public float assignGravity = -20;
		public float assignMaxDistToTrack;
		public bool resetCarOnRoadOnly = true;
		[System.NonSerialized] public bool worldHasWater;
		/// <summary>
		/// Sentinel height well below any terrain. Awake replaces it with the marker height when
		/// water exists, or with -100000 when it does not.
		/// </summary>
		[System.NonSerialized] public float waterY = -999999;
		public float bulletWaterDepth = 1;

		/// <summary>
		/// Frame counters: cFrame counts Update calls in play levels only, and cFrameFixed counts
		/// every physics step.
		/// </summary>
		[System.NonSerialized] public int cFrame, cFrameFixed;
		public Texture2D cursorHover;

		public static PlayMode playMode;
		public PlayMode assignPlayMode;
		public static ArenaMode arenaMode;
		public ArenaMode assignArenaMode;
		[System.NonSerialized] public GameState gameState;
		public bool isPlayLevel, dbFinish, inAuthoring;
		public bool generateMarkers;
		[System.NonSerialized] public int trackNum, unlockLevel;
		[System.NonSerialized] public string winningTeam = "";

		private Player _client;
		/// <summary>
		/// Kept in step by the client setter, so a cheap bool check can stand in for comparing the
		/// Unity object to null.
		/// </summary>
		public bool hasClient { get; set; }
		public Player client {
			get {
				return _client;
			}
			// Assigning null clears hasClient. setGameState waits on hasClient before running any
			// per-state logic.
			set {
				_client = value;
				hasClient = _client != null;
			}
		}
		[System.NonSerialized]
		public List<Player> otherPlayers;
		public FinishBox finishBox;
		[System.NonSerialized] public bool paused = false;
		[System.NonSerialized] GameObject screen_bg;
		[System.NonSerialized] GameObject screen_Continue;
		GameObject screen_finish, screen_finish_completed;
		public GameObject screen_inst;
		[System.NonSerialized] public TextMesh infoTxt;
		[System.NonSerialized] public TextMesh infoTxtBottom;
		[System.NonSerialized] public TextMesh txt_rank;
		[System.NonSerialized] public double
			lapTime,
			startTime,
			startTimeRaceCountdown,
			elapsedTime,
			curTimeLeft,
			prevTimeLeft,
			beganTimeLeft;

		public Paths paths;
		[System.NonSerialized] public CarCam carCam;
		AudioSource src_music, src_ambient;
		public AudioClip snd_music, snd_ambient;
		public float musicVol = 1;
		public float sfxVol = 1;
		public bool loopMusic = true;
		[System.NonSerialized] public bool gameActive;
		private int curAudioSrc;

		public bool flagCapturesDropBothFlags = true;

		[System.NonSerialized] public int teamRedKills, teamRedFlags, teamBlueKills, teamBlueFlags, teamRedGoals, teamBlueGoals, countdownToNextRound;
		[System.NonSerialized] public GameObject turboMeter;
		[System.NonSerialized] public Camera weaponCam;
		[System.NonSerialized] public Transform infantryCam, ragCam;
		[System.NonSerialized] public mgPlanet planet;
		[System.NonSerialized] public bool
			hasPlanet;
		[System.NonSerialized] public GameAudio gaudio;
		[System.NonSerialized] public bool pauseMenuVisible;
		public bool fullscreenBtnEnabled;
		public bool cursorIsDefault = true;
		/// <summary>
		/// One-based index into screenResolutions. 0 means no valid choice, and
		/// applyPlayerPreferredScreenResolutionToFullScreen ignores it.
		/// </summary>
		[System.NonSerialized] public int playerPreferredScreenResolutionIndexPlusOne = 0;

		public void setCursor(bool toDefault)  {
			cursorIsDefault = toDefault;
			// First branch: when the singleton exists but no reticle is configured, or when the
			// client is out of a car, the system arrow is used and unlocked. The final line sets
			// visibility from the lock state, so the cursor ends up visible here.
			if (((s != null && GameData.s.preferredReticle == null) || (hasClient && !client.isInCar))) {
				Cursor.visible = toDefault;
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
				Cursor.lockState = CursorLockMode.None;
			} else if (!toDefault) { //If not toDefault mouse, then it must be reticle, and we check here lock it to screen
				if (s) {
					if (s.client != null && s.client.soldier != null && !s.client.isInCar) {
						Cursor.lockState = CursorLockMode.Locked;
					} else {
						Cursor.lockState = CursorLockMode.None;
						// Puts the hotspot at the texture centre on both axes: a 64-pixel-wide
						// reticle gets a hotspot of (32, 32), which assumes the texture is square.
						Texture2D tex = GameData.s.preferredReticle.texture;
						Cursor.SetCursor(tex, Vector2.one * tex.width / 2, CursorMode.Auto);
					}
				}
			} else {
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
				Cursor.lockState = CursorLockMode.None;
			}
			// The on-screen centred reticle appears only when the cursor is locked, and so hidden.
			if (CanvasGame.s && CanvasGame.s.centeredReticle) {
				CanvasGame.s.centeredReticle.SetActive(Cursor.lockState == CursorLockMode.Locked);
			}
			
			Cursor.visible = !(Cursor.lockState == CursorLockMode.Locked);
		}
		/// <summary>
		/// Static so UI elements can call it without a reference. With no singleton, hovering
		/// leaves the cursor unchanged, but un-hovering still restores the system arrow.
		/// </summary>
		public static void setCursorHover(bool isHovering) {
			if (isHovering) {
				if (s) {
					Cursor.SetCursor(s.cursorHover, Vector2.zero, CursorMode.Auto);
				}
			} else {
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
		}
		/// <summary>
		/// The other static members read s and cam, so Awake must run before any of them.
		/// GameData.s must already exist, because the version strings and settings are read from it
		/// here.
		/// </summary>
		void Awake () {
			s = this;
			cam = Camera.main;
			new ClientData();//pre-instantiate new ClientData() since we didn't have time at script load time
			
			gameVersion = GameData.s.settings.photonVersion;
			displayVersion = GameData.s.settings.displayVersion;

            // Turns off the anti-cheat library's speed-hack detector for this scene.
            CodeStage.AntiCheat.Detectors.SpeedHackDetector.StopDetection();
			if (Application.isEditor) {
				if (maxFramerateInEditor) {
					// In Unity, -1 means no explicit cap, leaving the platform default. A positive
					// _targetFrameRate is applied only in builds.
					Application.targetFrameRate = -1;
				}
			} else {
				if (_targetFrameRate > 0) {
					Application.targetFrameRate = _targetFrameRate;
				} else {
					Application.targetFrameRate = -1;
				}
				print("targetFrameRate=" + Application.targetFrameRate);
			}
			// Records the applied value, so the first OnValidate does not re-apply an unchanged
			// cap.
			prevTargetFrameRate = _targetFrameRate;
			isInGarage = SceneManager.GetActiveScene().name == "Garage";
			isInLobby = SceneManager.GetActiveScene().name == "Lobby";
			if (CanvasGame.s) {
				CanvasGame.s.gameObject.SetActive(true);
			}
			gaudio = GetComponent<GameAudio>();
			planet = FindObjectOfType<mgPlanet>();
			hasPlanet = planet != null;
			// Water counts only when the marker object is active. On a planet, the marker's Y
			// scale is read as the water sphere radius and handed to the planet. On flat maps, the
			// marker's world Y is the water height.
			if (assignWaterY != null && assignWaterY.gameObject.activeSelf) {
				worldHasWater = true;
				if (hasPlanet) {
					waterY = assignWaterY.localScale.y;
					planet.waterRadius = waterY;
				} else {
					waterY = assignWaterY.position.y;
				}
			} else {
				// No water: a level this low keeps height comparisons against waterY from ever
				// matching.
				waterY = -100000;
			}
			//---  Find InfoTxt's:
			if (cam.transform.Find("infoTxt")) {
				infoTxt = cam.transform.Find("infoTxt").GetComponent<TextMesh>();
			}
			if (cam.transform.Find("infoTxtBottom")) {
				infoTxtBottom = cam.transform.Find("infoTxtBottom").GetComponent<TextMesh>();
			}
			
			gameManager = GetComponent<GameManager>();
			otherPlayers = new List<Player>();
			// Gravity is global physics state, so each scene's assignGravity overrides whatever
			// the previous scene set.
			Physics.gravity = Vector3.up * assignGravity;
			
			playMode = assignPlayMode;
			arenaMode = assignArenaMode;

			// Music starts immediately in Awake. The Battle and Racing states restart it only if
			// it has stopped.
			if (snd_music) {
				if (!Application.isEditor || allowMusicInEditor) {
					src_music = gameObject.AddComponent<AudioSource>();
					src_music.GetComponent<AudioSource>().clip = snd_music;
					src_music.GetComponent<AudioSource>().volume = musicVol;
					src_music.loop = loopMusic;
					src_music.GetComponent<AudioSource>().Play();
				}
			}

			offsetLevelNum = GameData.s.settings.hasGarage ? 2 : 1;
			// Example: with a garage the offset is 2, so build scene index 3 gives map number 1.
			curMapLevelNum = Application.loadedLevel - offsetLevelNum;
			initScreenResolutions();
		}
		/// <summary>
		/// Menu scenes get the normal cursor at once. Play levels set it later, when their game
		/// state changes.
		/// </summary>
		void Start() {
			if (!isPlayLevel) {
				s.setCursor(true);
			}
		}
		/// <summary>
		/// Editor shortcut that turns the placed test object into the local player. It forces
		/// offline single player before Player.init runs, then starts the game through the
		/// GameManager.
		/// </summary>
		public void startTestPlayer() {
			GameObject spawnPos = new GameObject("spawnPos_");
            spawnPos.transform.position = editorTestPlayerObj.transform.position;

			Game.netOff = true;
			Game.isSinglePlayer = true;
			inEditorTestMapMode = startInEditorTestMapMode;
			client = editorTestPlayerObj.AddComponent<Player>();
			client.init(true, 0, 0, gameManager.singlePlayerTeam.ToString().ToLower(), Game.chosenCarNum, false);
			gameManager.startGame();
		}
		/// <summary>
		/// Keeps only resolutions within 0.001 of 16:9. 1920x1080 (1.7778) passes, and so does
		/// 1366x768 (about 1.7786, off by about 0.0008). The saved choice is stored per game title.
		/// </summary>
		void initScreenResolutions() {
			List<Resolution> foundResList = new List<Resolution>();
			foreach (Resolution res in Screen.resolutions) {
				if (Mathf.Abs((float)res.width / res.height - 16/9f) < 0.001f) {
					foundResList.Add(res);
				}
			}
			screenResolutions = foundResList.ToArray();
			int resInd = PlayerPrefs.GetInt("ScreenResIndexPlusOne" + GameData.s.settings.title);
			// Nothing saved yet (GetInt returns 0): store the count of entries, which selects the
			// last entry. If no 16:9 mode exists this stores 0, meaning no choice.
			if (resInd == 0){
				setPlayerPreferredScreenResolutionIndex(screenResolutions.Length);
			} else {
				playerPreferredScreenResolutionIndexPlusOne = resInd;
			}
		}
		public void setPlayerPreferredScreenResolutionIndex(int resIndexPlusOne) {
			playerPreferredScreenResolutionIndexPlusOne = resIndexPlusOne;
			PlayerPrefs.SetInt("ScreenResIndexPlusOne" + GameData.s.settings.title, resIndexPlusOne);
		}
		public void applyPlayerPreferredScreenResolutionToFullScreen() {
			// Rejects 0 and any index beyond the filtered list, for example a saved choice from a
			// monitor with more modes than the current one.
			if (playerPreferredScreenResolutionIndexPlusOne < 1 || playerPreferredScreenResolutionIndexPlusOne > s.screenResolutions.Length) {
				return;
			}
			Screen.SetResolution(s.screenResolutions[playerPreferredScreenResolutionIndexPlusOne-1].width, s.screenResolutions[playerPreferredScreenResolutionIndexPlusOne-1].height, true);
		}

		/// <summary>
		/// Splits on newline and strips carriage returns, so files with Windows line endings give
		/// the same lines. Empty text gives a single empty string.
		/// </summary>
		List<string> getListForTxt(TextAsset txtAsset) {
			List<string> txtList = new List<string>(txtAsset.text.Split ('\n'));
			for (int i = 0; i < txtList.Count; i++) {
				txtList[i] = txtList[i].Replace("\r","");
			}
			return txtList;
		}
		
		/// <summary>
		/// Each call schedules its own clear, so a clear scheduled by an earlier call still fires
		/// and can wipe a newer message early.
		/// </summary>
		public void showInfoTxt(string txt, float dur){
			infoTxt.text = txt;
			Invoke("clearInfoTxt", dur);
		}


		public void clearInfoTxt() {
			infoTxt.text = "";
		}
		public void updateQualityLevel(int newLevel){
			Game.qualityLevel = newLevel;
		}

		/// <summary>
		/// Inverse of calcXPNeededForLevel, rounded down. With a divider of 2, 400 XP gives sqrt 20
		/// / 2 = level 10, and 483 XP still gives level 10. Zero or negative XP returns level 0
		/// before the square root.
		/// </summary>
		public static int calcLevel(int _xp) {//What's explanation for sqrt stuff: xp = (level * levelDivider)^2
			if (_xp <= 0) {
				return 0;
			}
			return Mathf.FloorToInt( Mathf.Sqrt(_xp) / GameData.s.settings.calcLevelDivider);
		}

		public static int calcXPNeededForNextLevel() {
			return calcXPNeededForLevel(calcLevel(phpLogin.xp)+1);
		}

		/// <summary>
		/// With a divider of 2, level 11 needs (11*2)^2 = 484 XP.
		/// </summary>
		public static int calcXPNeededForLevel(int _level) {
			return Mathf.FloorToInt(Mathf.Pow(_level * GameData.s.settings.calcLevelDivider, 2));
		}

		/// <summary>
		/// Persists the choice across sessions before refreshing the XP stats.
		/// </summary>
		public void setChosenCarNum(int curChosenNum) {
			Game.chosenCarNum = curChosenNum;
			PlayerPrefs.SetInt("CarChoiceNum", Game.chosenCarNum);
			phpLogin.updateXPstats();
		}
		
		/// <summary>
		/// Cost is coef * (2^(level+1) - 1): level 0 costs 1 coef, level 1 costs 3 and level 2
		/// costs 7, so each level roughly doubles the previous cost.
		/// </summary>
		public static int costForUpgrade(int upgradeLevel) {
			return GameData.s.settings.costForUpgradeCoef * Mathf.FloorToInt(Mathf.Pow(2, upgradeLevel+1)) - GameData.s.settings.costForUpgradeCoef;
		}

		/// <summary>
		/// Shows one centred or bottom message at a time, copying the template text object, then
		/// holds it and shrinks and fades it away. A repeat of the message on screen is ignored
		/// through lastInformMsg. Nothing new appears during FinishRace, and a running message
		/// stops once that state begins.
		/// </summary>
		public IEnumerator inform(string txt, float dur, Color clr, bool informBottom) {
			if (gameState == GameState.FinishRace) yield break;
			if (lastInformMsg == txt) yield break;
			lastInformMsg = txt;
			float mTweak = 0.3f;
            // Older messages are found by tag and destroyed, so a new message replaces them
            // instead of stacking.
            GameObject[] removeTxts = GameObject.FindGameObjectsWithTag("informTxt");
			foreach (GameObject o in removeTxts) {
                Destroy(o); //delete any old ones!
			}
			TextMesh informTxt;
			if (informBottom) {
				informTxt = Instantiate(infoTxtBottom, infoTxtBottom.transform.position, infoTxtBottom.transform.rotation);
			} else {
				informTxt = Instantiate(infoTxt, infoTxt.transform.position, infoTxt.transform.rotation);
			}
			informTxt.gameObject.layer = LayerMask.NameToLayer("UI");
			Vector3 pos = informTxt.transform.localPosition;
			pos.y -= mTweak;
			informTxt.transform.localPosition = pos;
			// The copy is parented under the camera like the template, so it stays on screen as
			// the view moves.
			informTxt.transform.parent = infoTxt.transform.parent;
			informTxt.gameObject.SetActive(true);
			informTxt.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			informTxt.text = txt;
			informTxt.tag = "informTxt"; //to remove on next call
			float timeElapsed = 0;
			// The hold advances by 5 * deltaTime per 0.1 s wait, so its real length depends on
			// frame rate. At 60 fps each step adds about 0.083, so dur 2 lasts about 24 steps,
			// roughly 2.4 s.
			while (true) {
				timeElapsed += Time.deltaTime * 5;
				if (timeElapsed > dur || gameState == GameState.FinishRace) break;
				yield return new WaitForSeconds(0.1f);
			}
			// Fade: every 0.02 s, alpha and scale each shrink by 10%. Starting from a scale of 0.5
			// on each axis (magnitude 0.87), it takes about 21 steps, roughly 0.4 s, to drop below
			// 0.1.
			while (true) {
				if (gameState == GameState.FinishRace) break;
				if (informTxt == null) yield break;
				if (informTxt.GetComponent<Renderer>().material.color.a > 0) {
					Color newClr = informTxt.GetComponent<Renderer>().material.color;
					newClr.a *= 0.9f;
					informTxt.GetComponent<Renderer>().material.color = newClr;
				}
				if (informTxt.transform.localScale.magnitude > 0.1f) {
					informTxt.transform.localScale *= 0.9f;
					yield return new WaitForSeconds(0.02f);
				} else
					break;
			}
			if (informTxt) {
				Destroy(informTxt.gameObject);
			}
			lastInformMsg = "";
		}

		public void inform(string txt, float dur) {
		    StartCoroutine(inform(txt, dur, Color.white, false));
		}
	    public void inform(string txt) {
	        StartCoroutine(inform(txt, 2, Color.white, false));
	    }
		public void informBottom(string txt, float dur = 2) {
	        StartCoroutine(inform(txt, dur, Color.white, true));
	    }
	    public string lastInformMsg = "";

		public void informDmg(float dmg, Vector3 pos, Vector3 vel) {
			StartCoroutine(informDmgThread(dmg,pos,vel));
		}
		/// <summary>
		/// Spawns a floating damage number at pos, tinted by the client's team, that drifts with
		/// vel when one is given. It rises quickly, slows to a stop and is destroyed after one
		/// second. Nothing is shown without a client.
		/// </summary>
		public IEnumerator informDmgThread(float dmg, Vector3 pos, Vector3 vel) {
			if (!hasClient) yield break;
			string informTxt = "" + Mathf.Abs(Mathf.RoundToInt(dmg * GameData.s.settings.dmgDisplayCoef));
	        TextMesh txtMesh = Instantiate(GameData.s.settings.dmgTxtPrefab).GetComponent<TextMesh>();
	        txtMesh.gameObject.layer = LayerMask.NameToLayer("UI");
			if (vel != Vector3.zero) {
				txtMesh.gameObject.AddComponent<InheritVelocity>().init(vel, 0.98f);
			}
			txtMesh.transform.position = pos + Vector3.up * 2;
			txtMesh.transform.rotation = cam.transform.rotation;
			txtMesh.gameObject.SetActive(true);
			if (client.teamName == "blue") {
				txtMesh.GetComponent<Renderer>().material.color = new Color(1f, 0.7f, 0.3f, 0.8f);
			} else {
				txtMesh.GetComponent<Renderer>().material.color = new Color(0.5f, 0.9f, 1f, 0.8f);
			}

			// This local s is a scale factor and hides the static singleton s within this method.
			float s = GameData.s.settings.dmgInfoTxtScale;
			// Worked example: with scale 1, a distance of 30 from the car and dmg 10, the base is
			// 0.2 + 0.3 = 0.5. The damage term (10 + 100) * 0.001 makes that 0.5 * 1.11 = 0.555,
			// and the final multiply by 1 leaves 0.555.
			float sc = s * 0.2f + Vector3.Distance(carCam.carTF.position, txtMesh.transform.position) * 0.01f;
			// -999999 is a marker value that shows "(TeamMate)" instead of a number and skips the
			// damage-based growth.
			if (dmg == -999999) {
				informTxt = "(TeamMate)";
			} else {
				sc *= 1 + (Mathf.Abs(dmg)+Mathf.Abs(Mathf.Pow(dmg,2))) * 0.001f;
			}
			sc *= s;
			txtMesh.transform.localScale = new Vector3(sc, sc, sc);
			txtMesh.text = informTxt;
			txtMesh.transform.Translate(0, sc, 0);
			float timeOfDmg  = Time.time, timeElapsed = 0;
			float dur = 1;
			while (true) {
				timeElapsed = Time.time - timeOfDmg;
				Vector3 ltPos = txtMesh.transform.localPosition;
				// The upward step is proportional to the time left, so it shrinks linearly to zero
				// at dur.
				ltPos.y += (dur-timeElapsed) * sc * 0.03f;
				txtMesh.transform.localPosition = ltPos;
				if (timeElapsed > dur) {
					Destroy(txtMesh.gameObject);
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Announces the scorer (or the team when no striker is given), records the winner, updates
		/// stats and enters GoalWon, which has no per-state action. The soccer ball then schedules
		/// its own reset.
		/// </summary>
		public void addTeamGoal(TeamName winningTeamNameEnum, Player playerStriker = null) {
			string nameLabel = "";
			if (playerStriker) {
				nameLabel = playerStriker.nickname + " Scored!";
			} else {
				nameLabel = winningTeamNameEnum.ToString() + " Scored!";
			}
			inform(nameLabel, 2);
			winningTeam = winningTeamNameEnum.ToString().ToLower();
			if (winningTeamNameEnum == TeamName.Blue) {
				teamBlueGoals++;
			} else if (winningTeamNameEnum == TeamName.Red) {
				teamRedGoals++;
			}
			updateTeamStats();
			startGameState(GameState.GoalWon);
			SoccarBall.s.startInvokeResetGoalRound();
		}
		
		public void addTeamKill(TeamName teamNameEnum) {
			if (teamNameEnum == TeamName.Blue) {
				s.teamBlueKills++;
			} else if (teamNameEnum == TeamName.Red) {
				s.teamRedKills++;
			}
			updateTeamStats();
		}
		
		/// <summary>
		/// Refreshes the local UI on every client, but only the master client writes the counters
		/// to the room properties that other clients read. Goals are sent only in soccer games.
		/// Listeners fire last, after the stored values are current.
		/// </summary>
		public void updateTeamStats() {
			if (CanvasGame.s) {
				CanvasGame.s.updateStats();
			}
			if (isMultiplayer && PhotonNetwork.isMasterClient) {
				PhotonNetwork.room.CustomProperties["blueKills"] = teamBlueKills;
				PhotonNetwork.room.CustomProperties["redKills"] = teamRedKills;
				if (GameData.s.settings.isSoccarGame) {
					PhotonNetwork.room.CustomProperties["blueGoals"] = teamBlueGoals;
					PhotonNetwork.room.CustomProperties["redGoals"] = teamRedGoals;
				}
				PhotonNetwork.room.CustomProperties["blueFlags"] = teamBlueFlags;
				PhotonNetwork.room.CustomProperties["redFlags"] = teamRedFlags;
				PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
			}
			OnTeamStatsChanged.Invoke();
		}

		public void startGameState(GameState newState){
			StartCoroutine(setGameState(newState));
		}

		/// <summary>
		/// Credits the capturer, then drops either only the carrier's flag or every flag, depending
		/// on flagCapturesDropBothFlags. The FlagCaptured state drops all flags again and later
		/// returns to Battle. Team flag counters are not changed here.
		/// </summary>
		public void flagCaptured(PlayerEntity winPlayerEntity) {
			print("flagCaptured by: " + winPlayerEntity.player.nickname);
			winPlayerEntity.player.flagsWon++;
			if (winPlayerEntity != null && winPlayerEntity.flagAttached != null) {
				if (!flagCapturesDropBothFlags) {
					winPlayerEntity.flagAttached.drop("Flag Captured by: " + winPlayerEntity.player.nickname);
				} else {
					FlagManager.s.dropAllFlags("Flag Captured By: " + winPlayerEntity.player.nickname);
					print("flagCaptured:dropAllFlags()");
				}
			}
			StartCoroutine(setGameState(GameState.FlagCaptured));
		}

		/// <summary>
		/// Only HitBlast is handled: a random main clip plays at full volume, layered with a random
		/// mix clip at quarter volume. Both arrays must be non-empty.
		/// </summary>
		public void playRandomSoundtype(SoundType type, AudioSource audioSrc) {
			if (type == SoundType.HitBlast) {
				audioSrc.PlayOneShot(sndHitBlasts[Random.Range(0, sndHitBlasts.Length)]);
				audioSrc.PlayOneShot(sndHitBlastMix[Random.Range(0, sndHitBlastMix.Length)], 0.25f);
			}
		}

		public AudioClip[] sndHitBlasts, sndHitBlastMix;

		/// <summary>
		/// Sets state, notifies listeners, then waits until a client exists before running the
		/// state's actions. Because each call is its own coroutine, a later state can be set while
		/// an earlier one is still waiting, which is why FlagCaptured re-checks the state after its
		/// pause.
		/// </summary>
		public IEnumerator setGameState(GameState newGameState) {
			gameState = newGameState;

			OnGameStateChanged(newGameState);
			paused = false;
			gameActive = false;
			print ("<<<<<<<<<<<<<<<<<<<<<< NEW GameState: " + gameState + " >>>>>>>>>>>>>>>>>>>>>>>");
			// Other human players get their activity time refreshed too, so nobody is flagged idle
			// across the change.
			foreach (Player p in getOtherHumanPlayers()) {
				p.timeOfLastActivity = Time.time;
			}
			while (!hasClient) {
				yield return null;
			}
			//At very start of a gamestate, set time of activity so player doesn't get idle kicked.
			client.timeOfLastActivity = Time.time;
			// In multiplayer the new state is published through the room, so other clients can
			// follow it.
			if (!isSinglePlayer) {
				client.netPlayer.updateGameStateRoomProp(newGameState);
			}
			switch (gameState) {
			case GameState.Countdown:
				setCursor(true);
				break;
			case GameState.Battle:
				gameActive = true;
				s.setCursor(false);
				showChildren(screen_bg, false);
				CanvasGame.s.panelMoreGames.SetActive(false);
				if (GameData.s.settings.startBattleSnd) {
					cam.transform.GetComponent<AudioSource>().PlayOneShot(GameData.s.settings.startBattleSnd);
				}
				if (CanvasGame.s) {
					CanvasGame.s.showHealthBar(true);
					CanvasGame.s.showPanelTeamInfo(true);
				}
				if (src_music && !src_music.isPlaying) {
					src_music.volume = this.musicVol;
					src_music.loop = loopMusic;
					src_music.Play();
				}
                // When the configured sponsor matches, the sponsor events singleton is told that
                // gameplay started.
                if (GameData.s.settings.targetSponsor == Sponsor.CrazyGames) {
					Singleton<CrazyEvents>.Instance.GameplayStart();
				}
				break;
			case GameState.Racing:
				rankCount = 0;
				gameActive = true;
				s.setCursor(false);
				CanvasGame.s.panelMoreGames.SetActive(false);
				if (chosenPhase == kPhaseFreeRoam) {
					CanvasGame.s.txtClock.text = "";
					if (txt_rank) {
						showChildren(txt_rank.gameObject, false);
					}
				} else {
					if (txt_rank) {
						showChildren(txt_rank.gameObject, true);
					}
					showChildren(screen_bg, false);
					if (carCam.arrowPointer) {
						carCam.arrowPointer.SetActive(GameData.s.settings.arrowPointerEnabled);
					}
					CanvasGame.s.showHealthBar(true);
					CanvasGame.s.showPanelTeamInfo(false);
					if (src_music && !src_music.isPlaying) {
						src_music.volume = this.musicVol;
						src_music.loop = loopMusic;
						src_music.Play();
					}
				}
				break;
			case GameState.FlagCaptured:
				if (client.soldier && client.soldier.inFirstPersonMode) {
					client.soldier.bodyMesh.SetActive(true);
				}
				FlagManager.s.dropAllFlags("Reset Flag Round: Flag Captured Mode Concluded, so Both Flags Drop!");
				updateTeamStats ();
				// Holds the pause for 1.5 s, then goes back to Battle only if nothing else changed
				// the state in the meantime, for example the round ending into Results.
				yield return new WaitForSeconds(1.5f);
				if (client.soldier && client.soldier.inFirstPersonMode) {
					client.soldier.bodyMesh.SetActive(false);
				}
				if (gameState == GameState.FlagCaptured) {
					StartCoroutine(setGameState (GameState.Battle));
				} else {
					print ("After the flagCaptured freezeMode, we are now in:" + gameState + " mode, so we abort calling nextRound()");
				}
				break;
			case GameState.Results:
				if (client && client.curEntity) {
					client.curEntity.startFreezeMode ();
				}
				s.setCursor(true);
				showChildren(screen_bg, true);
				CanvasGame.s.showPanelTeamInfo(false);
				if (GameData.s.settings.allowMoreGamesPanel) {
					CanvasGame.s.panelMoreGames.SetActive(true);
				}
				CanvasGame.s.showHealthBar(true);
				string informStr = "";
				if (arenaMode == ArenaMode.CaptureTheFlag) {
					FlagManager.s.dropAllFlags("GameState.Results Started");
				}
				// Winner precedence is flags, then goals, then kills. Red with 2 flags to blue's 1
				// wins even with fewer kills. Equal flags, goals and kills give a tie with no
				// winning base.
				if (teamRedFlags > teamBlueFlags) {
					winningTeam = "red";
					informStr = "Team RED Wins! (x2 XP)";
				} else if (teamBlueFlags > teamRedFlags) {
					winningTeam = "blue";
					informStr = "Team BLUE Wins! (x2 XP)";
				} else if (teamBlueGoals > teamRedGoals) {
					winningTeam = "blue";
					informStr = "Team BLUE Wins! (x2 XP)";
				} else if (teamRedGoals > teamBlueGoals) {
					winningTeam = "red";
					informStr = "Team RED Wins! (x2 XP)";
				} else if (teamBlueKills > teamRedKills) {
					winningTeam = "blue";
					informStr = "BLUE Won most Kills! (x2 XP)";
				} else if (teamRedKills > teamBlueKills) {
					winningTeam = "red";
					informStr = "RED Won most Kills! (x2 XP)";
				} else {
					winningTeam = "";
					informStr = "It's a TIE!";
				}
				if (winningTeam.Length > 0) {
					// The base is looked up by name, so scene objects must be named BaseTeam-red
					// and BaseTeam-blue and have a Fireworks child with a FinishBox.
					winningBase = GameObject.Find("BaseTeam-" + winningTeam);
				} else {
					winningBase = null;
				}
				if (winningBase) {
					winningBase.transform.Find("Fireworks").GetComponent<FinishBox>().activate();
				}
                if (GameData.s.settings.targetSponsor == Sponsor.CrazyGames) {
					Singleton<CrazyEvents>.Instance.GameplayStop();
					if (client.teamName == winningTeam) {
						Singleton<CrazyEvents>.Instance.HappyTime();
					}
				}
                // Runs on every entry into Results. saveClientXP's savedClientXP guard stops a
                // second save for the same client.
                saveClientXP();
				gameManager.sortThePlayerList();
				gameManager.doShowResults(informStr);
				break;
			case GameState.FinishRace:
				s.setCursor(true);
				if (carCam.arrowPointer) {
					carCam.arrowPointer.SetActive(false);
				}
				client.curEntity.startFreezeMode();
				client.drivingCar.netcar.rankWon();
				CanvasGame.s.showHealthBar(false);
				if (GameData.s.settings.allowMoreGamesPanel) {
					CanvasGame.s.panelMoreGames.SetActive(true);
				}
				gameManager.doShowResults("");
				break;
			case GameState.GoalWon:
				break;
				
			}
		}

		/// <summary>
		/// Race mode first adds rank points. A client on the winning team then gets its earned XP
		/// added on top of curXP; a loser or a tie adds 0.
		/// </summary>
		public void saveClientXP() {
			print ("saveClientXP: " + client);
			if (client == null) {
				print ("WARNING: g.player was never created, probably because room was NULL (empty or full)");
				return;
			}
			if (client.savedClientXP) {
				print ("ERROR:  saveClientXP must only be called once!  ABORT!!");
				return;
			}
			if (playMode == PlayMode.Race) {
				client.addXPearned(gameManager.getMyRankPointsEarned(client.rankWon));
				print ("-- RACE MODE -->>> saveClientXP  client.xpEarned:" + client.getXPearned());
			}
			int earnedXPforWinningTeam = 0;
			if (winningTeam.Length > 0 && client.teamName == winningTeam) {
				earnedXPforWinningTeam = client.getXPearned();//Won the game!
			}
			updateAndSaveClientXP(client.curXP + earnedXPforWinningTeam);
		}

		/// <summary>
		/// An optional callback replaces the stored one only when given, so a callback registered
		/// earlier stays pending. Setting savedClientXP here is what blocks a repeat saveClientXP.
		/// </summary>
		public void updateAndSaveClientXP(int newXP, SavedXPCallback savedXPCallback = null) {
			if (savedXPCallback != null) {
				this.savedXPCallback = savedXPCallback;
			}
			phpLogin.curXP = newXP;
			if (client) {
				client.savedClientXP = true;
			}
			phpLogin.updateXPstats();
			startSavePlayerData();
		}

		SavedXPCallback savedXPCallback;

		/// <summary>
		/// Single-player XP goes to PlayerPrefs. Guests cannot save. Online saves happen only when
		/// curXP exceeds initXP, the last value confirmed by the server. In every case that ends
		/// without an upload, the pending callback runs immediately; otherwise savePlayerData runs
		/// it when finished.
		/// </summary>
		public void startSavePlayerData() {
			print ("startSavePlayerData() .. phpLogin.isGuest=" + phpLogin.isGuest);
			savingData = true;
			if (isSinglePlayer) {
				print ("isSinglePlayer: curXP=" + phpLogin.curXP);
				PlayerPrefs.SetInt("xp", phpLogin.curXP);
				savingData = false;
			} else if (phpLogin.isGuest) {
				print ("WARNING: phpLogin Failed to login with IP, so unable to save data!");
				informBottom("You must Login to save XP!");
				savingData = false;
			} else {
				print("phpLogin.curXP=" + phpLogin.curXP + "   phpLogin.initXP=" + phpLogin.initXP);
				if (phpLogin.curXP > phpLogin.initXP) {
					StartCoroutine(savePlayerData());
				} else {
					informBottom("...Please Wait...");
					print ("No XP Earned");
					savingData = false;
				}
			}
			if (!savingData && savedXPCallback != null) {
				savedXPCallback();
				savedXPCallback = null;
			}
		}

		[System.NonSerialized] public bool savingData;
		IEnumerator savePlayerData () {
			if (phpLogin.isGuest) {
				yield break;
			}
			print ("savingData!");
			savingData = true;
			if (isPlayLevel) {
				informBottom("..Saving Data..");
			}
			WWWForm form = new WWWForm();
			
			string hash = "";
			// The hashed digit string is curXP followed by initXP + 2*curXP: curXP 150 and initXP
			// 100 give "150" + "400" = "150400". The running value starts at curXP's first digit,
			// here 1.
			char[] letters2 = (phpLogin.curXP.ToString() + (phpLogin.initXP+(phpLogin.curXP*2)).ToString()).ToCharArray();
			char[] saltArray = "XP_HASH_SALT_PLACEHOLDER".ToCharArray();
			int prev = (int)(phpLogin.curXP.ToString()[0]-'0');
			int curHashChar = prev;//First numbered char is used as starting curHashChar.
			// Each digit adds itself, 7 times the previous digit, 1 if the previous digit exceeds
			// 5, 3 if it is below 5, and 13 times itself. The total is wrapped into the salt
			// range, and the salt character at that position is appended.
			foreach (char c in letters2) {
				int num = c-'0';
				curHashChar += num;//Adding the number.
				curHashChar += (prev * 7);//Add previous value times 7 in order to weight it towards it's order.
				if (prev > 5) {
					curHashChar += 1;
				}
				if (num < 5) {
					curHashChar += 3;
				}
				curHashChar += (num * 13);
					
				while (curHashChar >= saltArray.Length) {
					curHashChar -= saltArray.Length;
				}
				hash += saltArray[curHashChar].ToString();
				prev = num;
			}
			
			form.AddField("hash", hash);
			if (phpLogin.loggedWithIP.Length > 0) {
				form.AddField("login", phpLogin.loggedWithIP);
			} else {
				form.AddField("login", phpLogin.formLogin);
			}
			form.AddField("nickname", phpLogin.formNickname);
			form.AddField("xp", phpLogin.curXP);
			UnityWebRequest www = UnityWebRequest.Post(phpLogin.URL_playerUpdate, form);
			yield return www.SendWebRequest();
			// Anything but a body of exactly "success" counts as a failure and leaves initXP
			// unchanged, so the same XP is sent again on the next save.
			if (www.hasError() || !mgExtensions.text(www).Equals("success")) {
				if (isPlayLevel) {
					informBottom("** ERROR: Save Failed! **");
				}
				print ("savePlayerData DB ERROR:" + www.error + ":" + mgExtensions.text(www));
			} else {
				// Once the server confirms, initXP becomes the saved value, so a later save needs
				// new XP to upload.
				phpLogin.initXP = phpLogin.curXP;
				if (isPlayLevel) {
					informBottom("...Please Wait...");
				}
			}
			www.Dispose();
			savingData = false;
			if (savedXPCallback != null) {
				savedXPCallback();
				savedXPCallback = null;
			}
			print ("DONE!  savingData=" + savingData);
		}

		/// <summary>
		/// Sets the round start time and length (editor or build length), and shows the arrow
		/// pointer only when enabled and, if restricted to the first level, only below level 1.
		/// These run before the Battle guard, so they still apply when it aborts.
		/// </summary>
		public void startFirstRound() {
			startTime = Time.time;
			beganTimeLeft = Application.isEditor ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;

			if (carCam && carCam.arrowPointer) {
				carCam.arrowPointer.SetActive(false);
				if (GameData.s.settings.arrowPointerEnabled) {
					if (!GameData.s.settings.showArrowOnlyFirstLevel || phpLogin.curLevel < 1) {
						carCam.arrowPointer.SetActive(true);
					}
				}
			}
			if (gameState == GameState.Battle) {
				print("WARNING: startBattle() called while battle is current mode!  ABORTing");
				return;
			}
			if (GameData.s.settings.isSoccarGame) {
				SoccarBall.s.resetGoalRound();
			}
			StartCoroutine(setGameState(GameState.Battle));
		}

		/// <summary>
		/// Guards against entering Results twice, which would repeat the results screen and the
		/// save attempt.
		/// </summary>
		public void endRound() {
			if (gameState == GameState.Results) {
				print("WARNING:resetRound() called while round is already current mode!  ABORTing");
				return;
			}
			StartCoroutine(setGameState(GameState.Results));
		}

		/// <summary>
		/// Resets the client's and bots' entities only when a client exists. Defend mode stops
		/// after that, keeping its counters and clock. Other modes zero every counter, write zeros
		/// into the room properties, then push them through updateTeamStats, which uploads only on
		/// the master client.
		/// </summary>
		public void beginNextRound() {
			print("NEXT ROUND!!! beginNextRound() ");
			winningTeam = "";
			if (hasClient) {
				client.curEntity.beginNextRound();
				if (BotManager.s) {
					foreach (var bot in BotManager.s.bots) {
						bot.curEntity.beginNextRound();
					}
				}
			}
			if (playMode == PlayMode.Defend) {
				print("Defend game: beginNextRound!");
				return;
			}
			if (arenaMode == ArenaMode.CaptureTheFlag) {
				FlagManager.s.dropAllFlags("New Round Started");
			}
			if (arenaMode == ArenaMode.TeamDeathMatch) {
				CanvasGame.s.showPanelTeamInfo(true);
			}

			gameManager.sortedPlayerList = null;
			teamBlueKills = 0;
			teamRedKills = 0;
			teamBlueFlags = 0;
			teamRedFlags = 0;
			teamBlueGoals = 0;
			teamRedGoals = 0;
			if (isMultiplayer) {
				PhotonNetwork.room.CustomProperties["blueKills"] = 0;
				PhotonNetwork.room.CustomProperties["redKills"] = 0;
				if (GameData.s.settings.isSoccarGame) {
					PhotonNetwork.room.CustomProperties["blueGoals"] = 0;
					PhotonNetwork.room.CustomProperties["redGoals"] = 0;
				}
				PhotonNetwork.room.CustomProperties["blueFlags"] = 0;
				PhotonNetwork.room.CustomProperties["redFlags"] = 0;
			}
			updateTeamStats();

			gameManager.resetAllPlayerBattleProps();
			if (carCam) {
				carCam.beginNextRound();
			}
			gameManager.startClock();
		}

		/// <summary>
		/// Formats as mm:ss, or mm:ss:cc with two-digit hundredths. Example: 125.37 gives
		/// hundredths floor(12537) % 100 = 37, 2 minutes and 5 seconds, so "02:05:37". Minutes are
		/// not capped, so 6000 s gives "100:00".
		/// </summary>
		public static string getClockTxt(float secs, bool showMillisecs) {
			var time = secs;
			int mins, millisecs = 0;
			
			if (showMillisecs) {
				millisecs = (Mathf.FloorToInt(time * 100) % 100);
			}
			int intTime = Mathf.FloorToInt(time);
			var secs2 = intTime;
			mins = secs2 / 60;
			secs2 =  intTime % 60;
			string minsTxt, secsTxt;
			minsTxt = "" + Mathf.FloorToInt(mins);
			secsTxt = "" + Mathf.FloorToInt(secs2);
			if (minsTxt.Length < 2) {
				minsTxt = "0" + minsTxt;
			}
			if (secsTxt.Length < 2) {
				secsTxt = "0" + secsTxt;
			}
			if (!showMillisecs) {
				return minsTxt + ":" + secsTxt;
			}
			string millisecsTxt = "" + Mathf.FloorToInt(millisecs);
			if (millisecsTxt.Length < 2) {
				millisecsTxt = "0" + millisecsTxt;
			}
			return minsTxt + ":" + secsTxt + ":" + millisecsTxt;
		} 

		/// <summary>
		/// Checks the local client first, then the other players. Logs and returns null when the ID
		/// is unknown.
		/// </summary>
		public Player getPlayerWithPhotonID(int _photonID) {
			if (client != null && _photonID == client.photonID) {
				return client;
			}
			foreach (Player p in otherPlayers) {
				if (p.photonID == _photonID) {
					return p;
				}
			}
			print("Could not find other player with photonID: " + _photonID);
			return null;
		}

		/// <summary>
		/// Bots are skipped, so an actor ID matches only a human player.
		/// </summary>
		public Player getPlayerWithActorID(int _actorID) {
			if (client != null && _actorID == client.actorID) {
				return client;
			}
			foreach (Player p in otherPlayers) {
				if (!p.isBot && p.actorID == _actorID) {
					return p;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Builds on a fresh copy, so adding the client never changes otherPlayers. The client
		/// comes last.
		/// </summary>
		public List<Player> getAllPlayers() {
			List<Player> playerList = getOtherPlayersAndBots();
			if (client) {
				playerList.Add(client);
			}
			return playerList;
		}

		public List<Player> getOtherPlayersAndBots() {
			return new List<Player>(otherPlayers.AsEnumerable());
		}

		public List<Player> getOtherHumanPlayers() {
			List<Player> returnList = new List<Player>(); 
			foreach (Player p in otherPlayers) {
				if (!p.isClient && !p.isBot) {
					returnList.Add(p);
				}
			}
			return returnList;
		}

		/// <summary>
		/// Listeners run after the player is in the list, so they can see it through the lookup
		/// methods.
		/// </summary>
		public void addOtherPlayer(Player addPlayer) {
			otherPlayers.Add(addPlayer);
			OnOtherPlayerAdded.Invoke(addPlayer);
		}

		/// <summary>
		/// A null is ignored without firing the removal event.
		/// </summary>
		public void removeOtherPlayer(Player removePlayer){
			if (removePlayer == null) {
				return; //Do nothing, typically beacuse game started in editor mode: don't do anything
			}
			otherPlayers.Remove(removePlayer);
			OnOtherPlayerRemoved.Invoke(removePlayer);
		}

		public void showChildren(Transform t, bool show) {
			if (t && t.gameObject) {
				showChildren(t.gameObject, show);
			}
		}
		/// <summary>
		/// Toggles the renderer and collider on obj itself, but only renderers on its children and
		/// grandchildren. Deeper descendants and child colliders are left as they are.
		/// </summary>
		public void showChildren(GameObject obj, bool show) {
			if (obj == null) {
				return;
			}
			if (obj.GetComponent<Renderer>()) {
				obj.GetComponent<Renderer>().enabled = show;
			}
			if (obj.GetComponent<Collider>()) {
				obj.GetComponent<Collider>().enabled = show;
			}
			for (int i = 0; i < obj.transform.childCount; i++) {
				Transform trans = obj.transform.GetChild(i);
				trans.GetComponent<Renderer>().enabled = show;
				for (int ii = 0; ii < trans.transform.childCount; ii++) {
					trans.transform.GetChild(ii).GetComponent<Renderer>().enabled = show;
				}
			}
		}

		/// <summary>
		/// Searches only otherPlayers, matching by team name, so the result includes bots on other
		/// teams.
		/// </summary>
		public Player[] getTeamEnemies(Player _player) {
			List<Player> returnList = new List<Player>(); 
			foreach (Player p in otherPlayers) {
				if (p.teamName != _player.teamName) {
					returnList.Add(p);
				}
			}
			return returnList.ToArray();
		}
		
		/// <summary>
		/// Finds the flag object by the name flag-&lt;team&gt;, so teamName must match the scene
		/// naming exactly.
		/// </summary>
		public PlayerEntity getTeamFlagger(string teamName) {
			return GameObject.Find("flag-"+teamName).GetComponent<Flag>().ownerPentity;
		}
		
		/// <summary>
		/// Saved to PlayerPrefs on every change and applied at once when music is playing.
		/// </summary>
		public void setMusicVol(float newVol){
			musicVol = newVol;
			PlayerPrefs.SetFloat("musicVol", musicVol);
			if (src_music) {
				src_music.GetComponent<AudioSource>().volume = musicVol;
			}
		}
		public void setSfxVol(float newVol){
			sfxVol = newVol;
			PlayerPrefs.SetFloat("sfxVol", sfxVol);
			if (src_ambient) {
				src_ambient.GetComponent<AudioSource>().volume = sfxVol;
			}
		}

		public static Vector3 getRndVector(float sc) {
			return new Vector3(Random.Range(-sc, sc), Random.Range(-sc, sc), Random.Range(-sc, sc));
		}
		/// <summary>
		/// yCoef narrows the vertical range: sc 10 and yCoef 0.2 give x and z in [-10, 10] and y in
		/// [-2, 2].
		/// </summary>
		public static Vector3 getRndVector(float sc, float yCoef) {
			return new Vector3(Random.Range(-sc, sc), Random.Range(-sc*yCoef, sc*yCoef), Random.Range(-sc, sc));
		}
		/// <summary>
		/// Creates a new unparented scene object with the same world position and rotation. The
		/// caller must destroy it.
		/// </summary>
		public static Transform dupTrans(Transform origTF) {
			Transform returnTrans = new GameObject("dupTrans").transform;
			returnTrans.position = origTF.position;
			returnTrans.rotation = origTF.rotation;
			return returnTrans;
		}
		
		/// <summary>
		/// Walks up the collider's parents to the first PlayerEntity. With onlyIfClient set, other
		/// players' hits return null.
		/// </summary>
		public Player tryGetPlayer(Collider col, bool onlyIfClient = false) {
			PlayerEntity playerEntity = col.transform.GetComponentInParent<PlayerEntity>();
			if (playerEntity != null) {
				Player player = playerEntity.player;
				if (player) {
					if (player.isClient || !onlyIfClient) {
						return player;
					}
				}
			}
			return null;
		}
		public Player tryGetPlayer(Collision col, bool onlyIfClient = false) {
			
			PlayerEntity playerEntity = col.transform.GetComponentInParent<PlayerEntity>();
			if (playerEntity != null) {
				Player player = playerEntity.player;
				if (player) {
					if (player.isClient || !onlyIfClient) {
						return player;
					}
				}
			}
			return null;
		}
		

		
		
		void FixedUpdate() {
			cFrameFixed++;
		}
		
		/// <summary>
		/// Menu scenes skip everything here, including the frame counter. While chat has focus,
		/// Escape and M go to the text field.
		/// </summary>
		void Update () {
			if (!isPlayLevel) return;
			cFrame++;
			screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
			if (!s.isChatFocused) {
				if (Input.GetKeyDown(KeyCode.Escape)) {
					if (CanvasGame.s) {
						// Escape is forwarded by message name to the canvas, which may or may not
						// handle it.
						CanvasGame.s.SendMessage("userPressedEsc", SendMessageOptions.DontRequireReceiver);
					}
				}
				if (isPlayLevel && Input.GetKeyDown(KeyCode.M)) {
					// M toggles the global listener volume: anything other than 0 becomes 0, and 0
					// becomes 1.
					if (AudioListener.volume == 0) {
						AudioListener.volume = 1;
						s.inform("Audio On");
					} else {
						AudioListener.volume = 0;
						s.inform("Audio Off");
					}
				}
			}
			
			
		}
	}
}
