/*
 * Keeps a single GameData for the whole run. Awake keeps the first instance and destroys any later
 * copy's game object, so the inspector settings and the lobby's choices survive scene loads.
 * Settings is serialized for editing. Choices is non-serialized, so it starts from its field
 * initializers and is filled at runtime. Map lookups search settings.maps by name, and the current
 * map is the one named like the active scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalritor {
	// The game's settings and the lobby's choices, kept across scenes.
	public class GameData : MonoBehaviour {
		public static GameData s;

		[Serializable]
		public class Settings {
			public string host = "http://127.0.0.1";
			public string title = "autoarena";
			public string phpFolder = "php";
			public string prevGameTitle = "autoarena";
			public string prevGamePhpFolder = "php";
			public string displayTitle = "Auto Arena";
			public string pcVersion = "100";
			public string displayVersion = "1.00";
			public string photonVersion = "1.00";
			public string sponsor = "games.example";
			public Sponsor targetSponsor = Sponsor.CrazyGames;
			public string uniShapeLayer = "UniShape";

			public bool hasGarage = true;
			public bool isSoccarGame;
			public bool invertBackwardsSteering;
			public bool arrowPointerEnabled = true;
			public bool showArrowOnlyFirstLevel = true;
			public bool allowMoreGamesPanel;

			public int startCash = 1000;
			public int bucksPerLevel = 200;
			public int maxUpgradeLevelPerStat = 5;
			public int costForUpgradeCoef = 100;
			public int nicknameMaxChars = 16;
			public int maxPlayersPerRoom = 10;
			public int xpEarnedForGoal = 50;
			public int xpEarnedForKill = 25;
			public float calcLevelDivider = 10;
			public float totalTimePerRound = 300;
			public float editorTimePerRound = 60;
			public float waitBetweenRounds = 10;
			public float flagWinBonusCoef = 100;
			public float distBetweenBasesFlagWinBonusCoef = 0.01f;
			public float earnXPcoef = 1;
			public float teleportPosThreshold = 20;
			public float dmgDisplayCoef = 1;
			public float dmgInfoTxtScale = 1;

			public Color colorTeamRed = new Color(1f, 0.3f, 0.3f);
			public Color colorTeamBlue = new Color(0.3f, 0.5f, 1f);
			public GameObject dmgTxtPrefab;
			public AudioClip startBattleSnd;
			public GameObject[] carPrefabs;
			public MapInfo[] maps;
		}

		[Serializable]
		public class Choices {
			public MapInfo chosenMap;
			public bool isHost;
			public bool chosePrivateRoom;
			public string chosenRoomName = "";
			public int chosenRoomMaxLevel = -1;
		}

		public Settings settings = new Settings();
		[NonSerialized] public Choices choices = new Choices();
		public Sprite preferredReticle;
		public Sprite[] flagSprites;

		/// <summary>
		/// Recomputed on every read by a linear search for the active scene's name; it is null when
		/// no MapInfo has that name.
		/// </summary>
		public MapInfo curMapInfo { get { return getMapInfo(SceneManager.GetActiveScene().name); } }

		void Awake() {
			// A later GameData, such as one placed in a scene that loads again, destroys its whole
			// game object and returns before touching s.
			if (s != null && s != this) {
				Destroy(gameObject);
				return;
			}
			s = this;
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Returns the first map whose name matches exactly, so the match is case-sensitive, or
		/// null. A duplicate name after the first match is never reached.
		/// </summary>
		public MapInfo getMapInfo(string mapName) {
			foreach (MapInfo m in settings.maps) {
				if (m.name == mapName) {
					return m;
				}
			}
			return null;
		}

		public bool hasMap(string mapName) {
			return getMapInfo(mapName) != null;
		}

		// Flag sprites are named after the country code they show.
		public Sprite GetFlagSprite(string countryCode) {
			// Returns null when no sprite matches, so callers must handle a missing flag.
			foreach (Sprite spr in flagSprites) {
				if (spr.name == countryCode) {
					return spr;
				}
			}
			return null;
		}
	}
}
