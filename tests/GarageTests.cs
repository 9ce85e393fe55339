using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// The garage: upgrades bought with bucks, the driver's avatar, and the way back to the lobby.
	public class GarageTests : GameTest {
		const string Male = "male|eyes|male_eyes_blue|face|male_face-2|hair|male_hair-1_blond|pants|male_pants-1_green|shoes|male_shoes-1_black|top|male_top-2_orange";

		// In the garage as "ann" with this XP, as the lobby leaves it after the login.
		static void Garage(int xp = 0) {
			phpLogin.formLogin = "ann";
			phpLogin.curXP = xp;
			Host.LoadScene("Garage");
			phpLogin.updateXPstats();
			Host.Run(2);
		}

		static string Cost(string stat) => GameObject.Find("Costs").transform.Find(stat).GetComponent<Text>().text;
		static string Dots(string stat) => GameObject.Find("Dots").transform.Find(stat).GetComponent<Image>().sprite.name;
		static string Part(string part) => GameObject.Find("Driver").GetComponentsInChildren<Renderer>().Single(r => r.name == part).sharedMaterial.name;

		[Fact]
		public void UpgradeSpendsBucksAndIsSavedForTheLogin() {
			Garage();
			Assert.Contains("$1,000", UIHost.Texts());
			Assert.True(UIHost.Click("SpeedPlus"));
			Assert.Contains("$900", UIHost.Texts());
			Assert.Equal("1", Dots("Speed"));
			Assert.Equal("$300", Cost("Speed"));
			Assert.Equal(1, PlayerPrefs.GetInt("ann.0.1"));
			Assert.Equal("1.0.0.0.0.0.0.", phpLogin.getUpgradesTxt());
			Assert.True(UIHost.Click("SpeedMinus"));
			Assert.Equal(1000, phpLogin.curMotorBucks);
			Assert.Equal(0, PlayerPrefs.GetInt("ann.0.1"));
		}

		[Fact]
		public void PurchaseBeyondBucksOrMaxLevelIsRefused() {
			Garage();
			UIHost.Click("ShieldPlus");
			UIHost.Click("ShieldPlus");
			Assert.Equal(600, phpLogin.curMotorBucks);
			Assert.False(UIHost.Click("ShieldPlus"));  // the next level costs $700: the plus is hidden
			UpgradesUI.s.change(GameObject.Find("Upgrades").GetComponentsInChildren<UpgradeBtn>(true).Single(b => b.name == "ShieldPlus"), 3);
			Assert.Equal(2, PlayerPrefs.GetInt("ann.0.4"));
			Assert.Equal(600, phpLogin.curMotorBucks);

			PlayerPrefs.SetInt("ann.0.1", 9);
			Garage(1000000);
			Assert.Equal(5, PlayerPrefs.GetInt("ann.0.1"));
			Assert.Equal("Maxed", Cost("Speed"));
			Assert.False(UIHost.Click("SpeedPlus"));
			int bucks = phpLogin.curMotorBucks;
			UpgradesUI.s.change(GameObject.Find("Upgrades").GetComponentsInChildren<UpgradeBtn>(true).Single(b => b.name == "SpeedPlus"), 0);
			Assert.Equal(5, PlayerPrefs.GetInt("ann.0.1"));
			Assert.Equal(bucks, phpLogin.curMotorBucks);
		}

		// Back in the lobby a guest keeps its login, so its upgrades are read under the same keys.
		[Fact]
		public void GuestUpgradesOutliveTheWayBackToTheLobby() {
			Lobby();
			UIHost.Click("PlayAsGuest");
			for (int visit = 0; visit < 2; visit++) {
				Assert.True(Host.RunUntil(() => GameObject.Find("RoomBtn(Clone)"), 300));
				UIHost.Click("RoomBtn(Clone)");
				UIHost.Click("Map_Arena");
				Assert.True(Host.RunUntil(() => GameObject.Find("ExitToLobby"), 10));
				Host.Run(2);
				if (visit == 0) {
					UIHost.Click("SpeedPlus");
					UIHost.Click("ExitToLobby");
				}
			}
			Assert.Equal("1", Dots("Speed"));
			Assert.Contains("$900", UIHost.Texts());
		}

		// A room capped below the player's level wipes the garage's upgrades; so does spending more than the bucks.
		[Fact]
		public void RoomLevelCapOrDebtResetsUpgrades() {
			PlayerPrefs.SetInt("ann.0.1", 1);
			Garage(400);
			Assert.Equal(1, PlayerPrefs.GetInt("ann.0.1"));
			GameData.s.choices.chosenRoomMaxLevel = 0;
			phpLogin.updateXPstats();
			Assert.Equal(0, PlayerPrefs.GetInt("ann.0.1"));
			Assert.Equal(1000, phpLogin.curMotorBucks);

			GameData.s.choices.chosenRoomMaxLevel = -1;
			PlayerPrefs.SetInt("ann.0.1", 4);
			Garage(0);
			Assert.Equal(0, PlayerPrefs.GetInt("ann.0.1"));
			Assert.Contains("$1,000", UIHost.Texts());
		}

		[Fact]
		public void AvatarIsBuiltFromItsConfigAndThePickerChangesAPart() {
			PlayerPrefs.SetString("MotorToonsAvatar", Male);
			Garage();
			Assert.Equal("male_hair-1_blond", Part("hair-1"));
			Assert.Equal("male_top-2_orange", Part("top-2"));
			GUI.Click(">", 3);  // the hair row's next
			Host.Step();
			Assert.Equal("male_hair-1_orange", Part("hair-1"));
			Assert.Equal(Male.Replace("hair-1_blond", "hair-1_orange"), PlayerPrefs.GetString("MotorToonsAvatar"));
		}

		// Without a saved avatar the garage makes a random one and saves it; the character picker switches character.
		[Fact]
		public void NoSavedAvatarGetsARandomOneAndTheCharacterPickerSwitches() {
			Garage();
			string config = PlayerPrefs.GetString("MotorToonsAvatar");
			Assert.Matches("^(male|female)\\|eyes\\|", config);
			string character = config.Split('|')[0];
			GUI.Click(">");
			Host.Step();
			string now = PlayerPrefs.GetString("MotorToonsAvatar");
			Assert.Equal(character == "male" ? "female" : "male", now.Split('|')[0]);
			Assert.All(GameObject.Find("Driver").GetComponentsInChildren<Renderer>(), r => Assert.StartsWith(now.Split('|')[0] + "_", r.sharedMaterial.name));
		}

		// Play leads on to the chosen map and shows the garage's loading text. There the client's driver wears the avatar
		// of the garage, a bot's driver a random one, and another player's properties give its car the upgrades and its
		// driver the avatar.
		[Fact]
		public void UpgradesAndAvatarReachTheOtherPlayersViewInAGame() {
			Garage();
			Assert.True(UIHost.Click("Play"));
			Assert.True(GarageUI.s.loadingObj.activeSelf);
			string mine = PlayerPrefs.GetString("MotorToonsAvatar");
			Player me = Join("Soccar");
			Host.Run(2);
			Assert.Contains(mine.Split('|')[6], Driver(me.curEntity));
			Assert.All(BotManager.s.bots, b => Assert.Equal(5, Driver(b.curEntity).Length));

			Hashtable props = Example.Scenes.PlayerProps("Bob", "red");
			props["upgrades"] = "2.0.0.1.0.0.0.";
			props["avatarConfig"] = "female|eyes|female_eyes_green|face|female_face-2|hair|female_hair-2_cyan|pants|female_pants-2_orange|shoes|female_shoes-2_yellow|top|female_top-2_orange";
			mgCar bobCar = (mgCar)PhotonHost.InstantiateRemote(PhotonHost.AddRemotePlayer("Bob", props), "NetPlayer", Vector3.zero, Quaternion.identity).GetComponent<Player>().curEntity;
			Host.Run(2);
			Assert.Equal(1 + 2 * bobCar.upgradeCoef, bobCar.throttleCoef);
			Assert.Equal(bobCar.baseHealth * (1 + bobCar.upgradeCoef), bobCar.maxHealth);
			Assert.Contains("female_hair-2_cyan", Driver(bobCar));
			Assert.Equal(mine, PlayerPrefs.GetString("MotorToonsAvatar"));
		}

		static string[] Driver(PlayerEntity car) => car.GetComponentInChildren<MTAvatar>().GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial.name).ToArray();

		// The return is recorded, so the lobby's ad, due after 90 s of play, is skipped for 10 s.
		[Fact]
		public void ExitToLobbyIsTrackedSoTheLobbyAdIsSkipped() {
			Garage();
			Host.Run(90 * 60);
			Assert.True(UIHost.Click("ExitToLobby"));
			Host.Step();
			Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.All(Object.FindObjectsOfType<PlayerActionTracking>(), t => Assert.NotNull(t.GetMostRecentAction(PlayerActionTracking.ActionType.ClickedReturnToLobbyFromGarage))); // the Lobby's copy too
			Assert.False(LobbyAd());
			Host.Run(10 * 60);
			Assert.True(LobbyAd());
		}

		// A lobby ad starts (as the lobby's ad object does when it comes), true if it showed the ad.
		static bool LobbyAd() {
			bool shown = false;
			new GameObject("LobbyAd").AddComponent<CrazyLobbyAd>().onAdStart.AddListener(() => shown = true);
			Host.Step();
			return shown;
		}
	}
}
