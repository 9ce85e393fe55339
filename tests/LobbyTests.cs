/*
 * Drives the Lobby scene the way a player would, by typing into fields, clicking buttons by name
 * and running frames, and then checks both the screen texts and the backend's records (accounts,
 * lobby players, chat lines). LogIn and Register fill the form and wait for phpLogin.logged, then
 * run 60 more frames so the lobby can load its panels. Several tests log out with Back and log in
 * again to check what the backend kept. Frame counts assume 60 frames a game second, which is why
 * the ad test sets Time.fixedDeltaTime and then restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Backend;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// The lobby's jobs, driven through the example's "Lobby" scene against the backend stand-in.
	public class LobbyTests : GameTest {
		void LogIn(string login, string pass) {
			Fill(login, pass);
			UIHost.Click("Login");
			// The wait's result is not asserted, so a refused login, such as a wrong password,
			// returns normally and the caller checks the outcome.
			Host.RunUntil(() => phpLogin.logged, 400);
			Host.Run(60);
		}

		void Register(string login, string pass, string nickname) {
			UIHost.Click("Register");
			Fill(login, pass);
			UIHost.Type("NicknameField", nickname);
			// One frame passes so the typed nickname reaches phpLogin.formNickname before
			// CreateAccount sends it.
			Host.Step();
			UIHost.Click("CreateAccount");
			Assert.True(Host.RunUntil(() => phpLogin.logged, 300));
			Host.Run(60);
		}

		/// <summary>
		/// Matches a whole UI text exactly, not a substring.
		/// </summary>
		static bool Shown(string text) => UIHost.Texts().Contains(text);

		// ---- account

		[Fact]
		public void RegisterLogOutLogInAndPlayAsGuest() {
			Lobby();
			PlayerPrefs.SetString("CountryCode", "DE");
			Register("bob", "secret1", "Bobby");
			Assert.Equal("Bobby", backend.Accounts.Single().Nickname);
			Assert.Equal("DE", backend.Accounts.Single().CountryCode);
			Assert.Equal("Bobby", backend.LobbyPlayers.Single().Value);
			Assert.True(Shown("Bobby"));

			// Back logs the player out and shows the login panel again.
			UIHost.Click("Back");
			Host.Run(5);
			Assert.False(phpLogin.logged);
			Assert.True(LoginPanel.s.panelLogin.activeInHierarchy);
			// The wrong password leaves phpLogin.logged false and shows the error text, with no
			// exception from LogIn.
			LogIn("bob", "wrong12");
			Assert.False(phpLogin.logged);
			Assert.Contains("Your Login or Password is wrong!", LoginPanel.s.txtInfo.text);
			LogIn("bob", "secret1");
			Assert.True(phpLogin.logged);
			Assert.True(Shown("Bobby"));

			UIHost.Click("Back");
			Host.Run(5);
			UIHost.Click("PlayAsGuest");
			Assert.True(Host.RunUntil(() => phpLogin.logged, 300));
			Host.Run(30);
			Account guest = backend.Accounts.Single(a => a.IsGuest);
			Assert.Equal(guest.Login, phpLogin.formLogin);
			Assert.True(Shown(guest.Nickname));
			bool saved = false;
			Game.s.updateAndSaveClientXP(phpLogin.curXP, () => saved = true); // no new XP to save, yet the caller goes on
			Assert.True(saved);
		}

		// The form: letters, digits and spaces only; a password of 5 or more; a cleaned nickname; Cancel goes back to
		// logging in; one login every 3 s.
		[Fact]
		public void LoginFormRules() {
			Lobby();
			// The "$" and "!" are stripped from the login as it is typed. The three-letter
			// password is refused before any request is posted.
			Fill("bo$b!", "abc");
			Assert.Equal("bob", LoginPanel.s.inputLogin.text);
			UIHost.Click("Login");
			Host.Run(60);
			Assert.Equal("Please enter your Password!", LoginPanel.s.txtInfo.text);
			Assert.Empty(Posted("playerLogin"));

			UIHost.Click("Register");
			Fill("bob", "abc");
			UIHost.Type("NicknameField", "A~l");
			Host.Step();
			Assert.Equal("-Al-", phpLogin.formNickname);
			UIHost.Click("CreateAccount");
			Host.Run(2);
			Assert.Contains("Password must be at least 5", LoginPanel.s.txtInfo.text);
			UIHost.Click("CancelAccount");
			Fill("bob", "secret1");
			UIHost.Click("Login");
			Assert.True(Host.RunUntil(() => LoginPanel.s.txtInfo.text.Contains("We cannot find that Login."), 60));
			Assert.Equal("login", Posted("playerLogin").Single().Get("guiMode"));
			Assert.Empty(backend.Accounts);

			// Clicking Login again at once is held back: after 150 frames (2.5 s) only the first
			// post exists, and after 240 frames (4 s) the second has gone out.
			UIHost.Click("Login");
			Host.Run(150);
			Assert.Single(Posted("playerLogin"));
			Host.Run(90);
			Assert.Equal(2, Posted("playerLogin").Length);
		}

		// ---- player info

		[Fact]
		public void PlayerInfoAndNicknameEdit() {
			backend.AddAccount("max", "maxpass", "Max", 9000);
			backend.AddAccount("ann", "annpass", "Ann", 3000).LastLogin = DateTime.UtcNow.AddHours(-5);
			Lobby();
			LogIn("ann", "annpass");
			// Ann is ranked 2 because Max's 9,000 XP is above her 3,000.
			foreach (string t in new[] { "Level: 5", "XP: 3,000", "Need: 600", "Rank: 2" }) {
				Assert.True(Shown(t), t);
			}
			// With no room cap the bucks come to 1000 + 15 × 200 = 4000.
			Assert.Equal(1000 + 15 * 200, phpLogin.totalMotorBucks);
			Assert.Equal(500 / 1100f, SplashUI.s.slider_XP.value, 3);

			UIHost.Click("EditNickname");
			UIHost.Type("NewNickname", "Ann~ie");
			Host.Step();
			Assert.Equal("Annie", phpLogin.formNickname);
			Assert.Equal("Annie", PlayerPrefs.GetString("nickname"));
			Assert.True(Shown("Annie"));
			Assert.False(SplashUI.s.inputField_NewNickname.activeSelf);

			// The XP save (here the daily offer's) keeps the new nickname for the next login.
			UIHost.Click("EarnXP");
			UIHost.Click("WatchAd");
			Host.Run(10);
			UIHost.Click("Back");
			Host.Run(5);
			LogIn("ann", "annpass");
			Assert.Equal("Annie", phpLogin.formNickname);
		}

		// ---- lobby tabs

		// Listed: rooms of a map this client has, of its net version, not changing level; full rooms are shown closed.
		[Fact]
		public void RoomListFindAndJoin() {
			backend.AddAccount("ann", "annpass", "Ann", 3000);
			Lobby();
			LogIn("ann", "annpass");
			// Only Fun and Full should be listed. Elsewhere is on the Moon map, Old has net
			// version 0 and Ending is changing level.
			Scenes.RemoteRoom("Fun", "Arena", "Alice", "Bob").CustomProperties["maxLevel"] = 2;
			Scenes.RemoteRoom("Full", "Race", "A", "B", "C", "D", "E", "F", "G", "H");
			Scenes.RemoteRoom("Elsewhere", "Moon", "Carl");
			Scenes.RemoteRoom("Old", "Arena", "Dan").CustomProperties["netVersion"] = 0;
			Scenes.RemoteRoom("Ending", "Arena", "Eve").CustomProperties["curGameState"] = (int)GameState.LEVEL_CHANGING;
			Host.Run(70);
			Assert.Equal(new[] { "Full", "Fun" }, Host.FindAll<Button>().Where(b => b.transform.parent == SplashUI.s.roomBtnsParentTF)
				.Select(b => b.transform.Find("Text_Room").GetComponent<Text>().text).Where(n => !n.StartsWith("[")).OrderBy(n => n));
			Assert.True(Shown("2 / 8"));
			Assert.True(Shown("[FULL]"));
			Assert.True(Shown("Max Lvl: 2"));

			UIHost.Click("Find");
			Host.Run(70);
			// The Find tab lists the players of every listed room with their level in brackets,
			// Full's last player H included.
			Assert.True(Shown("Alice  [0]") && Shown("Bob  [0]") && Shown("H  [0]"));

			UIHost.Click("Lobby");
			Host.Run(70);
			Button fun = Host.FindAll<Button>().First(b => b.GetComponentsInChildren<Text>().Any(t => t.text == "Fun"));
			fun.OnPointerClick(null);
			Host.Run(3);
			Assert.Equal("Garage", SceneManager.GetActiveScene().name);
			GameData.Choices c = GameData.s.choices;
			Assert.Equal(("Fun", "Arena", false, 2), (c.chosenRoomName, c.chosenMap.name, c.isHost, c.chosenRoomMaxLevel));
			// Joining Fun, which is capped at level 2, gives 1000 + 3 × 200 = 1600 bucks instead
			// of the uncapped 4000.
			Assert.Equal(1000 + 3 * 200, phpLogin.totalMotorBucks);
		}

		[Fact]
		public void CreateRoomWithMaxLevel() {
			backend.AddAccount("ann", "annpass", "Ann", 3000);
			Lobby();
			LogIn("ann", "annpass");
			// The wait gives the room list time to build its buttons, the create button among
			// them.
			Host.Run(240);
			Button create = Host.FindAll<Button>().First(b => b.GetComponentsInChildren<Text>().Any(t => t.text == "[ CREATE NEW ]"));
			create.OnPointerClick(null);
			Host.Step();
			UIHost.Type("MaxLevel", "30");
			Host.Run(2);
			UIHost.Click("Map_Soccar");
			Host.Run(3);
			Assert.Equal("Garage", SceneManager.GetActiveScene().name);
			GameData.Choices c = GameData.s.choices;
			// Typing 30 still yields a max level of 5, Ann's own level, and the generated room
			// name starts with "Room ".
			Assert.Equal(("Soccar", true, 5), (c.chosenMap.name, c.isHost, c.chosenRoomMaxLevel));
			Assert.StartsWith("Room ", c.chosenRoomName);

			// A cap under the player's level gives the capped level's bucks in the garage.
			UIHost.Click("ExitToLobby");
			// The click is retried each frame until a room button exists in the reloaded lobby,
			// which reopens the max-level field.
			Assert.True(Host.RunUntil(() => UIHost.Click("RoomBtn(Clone)"), 300));
			UIHost.Type("MaxLevel", "3");
			Host.Step();
			UIHost.Click("Map_Arena");
			Host.Run(3);
			Assert.Contains("$2,200", UIHost.Texts());
		}

		// Leaders come ranked by XP with their level.
		[Fact]
		public void LeadersAndNews() {
			backend.AddAccount("ann", "annpass", "Ann", 3000);
			backend.AddAccount("max", "maxpass", "Max", 9000);
			backend.News = "Double XP weekend!";
			Lobby();
			LogIn("ann", "annpass");
			UIHost.Click("Leaders");
			Host.Run(5);
			string[] rows = SplashUI.s.leaderBtnsParentTF.Cast<Transform>()
				.Select(r => string.Join(" ", r.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
			// Each row reads as rank, nickname, XP and level, ordered by XP with the highest
			// first.
			Assert.Equal(new[] { "1 Max 9,000 9", "2 Ann 3,000 5" }, rows);
			UIHost.Click("News");
			Host.Run(5);
			Assert.True(Shown("Double XP weekend!"));
		}

		// ---- lobby chat

		void Say(string login, string nickname, string msg) =>
			new HttpClient().PostAsync(backend.Host + "/games/autoarena/php/chat.php", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "command", "sendLobbyChat" }, { "formLogin", login }, { "formNickname", nickname }, { "myMessagesTxt", msg } })).Result.EnsureSuccessStatusCode();

		/// <summary>
		/// Each chat line in the lobby's chat box is a MsgBtn, so counting them counts the lines
		/// shown.
		/// </summary>
		MsgBtn[] Lines() => SuperChat.s.msgBtnContainer.GetComponentsInChildren<MsgBtn>();

		[Fact]
		public void ChatAndLobbyPlayers() {
			backend.AddAccount("ann", "annpass", "Ann", 3000);
			Lobby();
			LogIn("ann", "annpass");
			UIHost.Type("ChatField", "hello~all");
			Host.Press("return");
			Host.Run(10);
			// The "~" becomes "-" and the line is stored prefixed with Ann's level and nickname.
			Assert.Equal("[5] [Ann] hello-all", backend.ChatMessages.Single().Msg);
			Assert.True(Shown("[5] [Ann] hello-all"));
			Assert.Contains("Ann", SplashUI.s.tLobbyNicknames.text);

			UIHost.Click("Back");
			Host.Run(5);
			LogIn("ann", "annpass");
			// After logging in again, the stored line is loaded once and not duplicated.
			Assert.Single(Lines());
		}

		// Kick and ban are a moderator's, block anyone's; a blocked player's lines are gone, and stay gone; a ban after a
		// delete takes the rest of the player's lines.
		[Fact]
		public void ModeratorAndBlockCommands() {
			backend.AddAccount("eve", "evepass", "Eve");
			backend.AddAccount("ann", "annpass", "Ann");
			backend.AddAccount("mod", "modpass", "Mod");
			backend.Moderators.Add("mod");
			// These lines go straight to chat.php, so they already exist on the backend when the
			// moderator logs in.
			Say("eve", "Eve", "spam");
			Say("eve", "Eve", "more spam");
			Lobby();
			LogIn("mod", "modpass");
			UIHost.Click("Delete");
			Host.Run(5);
			// After one Delete, one of Eve's two lines is left, and for a moderator its kick
			// button shows.
			Assert.True(Lines().Single().btnKick.gameObject.activeSelf);
			UIHost.Click("Ban");
			Host.Run(5);
			Assert.Empty(Lines());
			// The ban marks Eve's account as chat-banned on the backend, as well as emptying the
			// moderator's list.
			Assert.True(backend.Accounts.Single(a => a.Login == "eve").ChatBanned);

			UIHost.Click("Back");
			Host.Run(5);
			LogIn("ann", "annpass");
			// For a plain player the kick button stays hidden.
			Assert.False(Lines().Single().btnKick.gameObject.activeSelf);
			UIHost.Click("Block");
			Host.Run(5);
			Assert.Empty(Lines());
			// Blocking is stored on Ann's account, so the line stays hidden across logins.
			Assert.Contains("eve", backend.Accounts.Single(a => a.Login == "ann").BlockedLogins);
		}

		// ---- ads and sponsor

		// The offer comes 4 h after the last login and ends with that login, an open one too; a failed ad adds no XP.
		[Fact]
		public void DailyXPOfferThroughRewardedAd() {
			backend.AddAccount("bob", "bobpass", "Bob").LastLogin = DateTime.UtcNow.AddHours(-3);
			backend.AddAccount("ann", "annpass", "Ann", 3000).LastLogin = DateTime.UtcNow.AddHours(-5);
			backend.AddAccount("cat", "catpass", "Cat").LastLogin = DateTime.UtcNow.AddHours(-5);
			Lobby();
			LogIn("bob", "bobpass");
			// Bob's last login was only three hours ago, under the four-hour gap, so no offer is
			// shown.
			Assert.False(GameObject.Find("EarnXP"));
			UIHost.Click("Back");
			Host.Run(5);
			LogIn("ann", "annpass");
			Assert.True(Shown("EARN 5,375 XP"));
			UIHost.Click("EarnXP");
			// failNextAd makes the next ad fail, so Ann's backend XP stays at 3000 and the offer
			// is still offered.
			CrazyAds.failNextAd = true;
			UIHost.Click("WatchAd");
			Host.Run(10);
			Assert.Equal(3000, backend.Accounts.Single(a => a.Login == "ann").XP);
			Assert.True(Shown("EARN 5,375 XP"));

			UIHost.Click("EarnXP");
			UIHost.Click("WatchAd");
			Host.Run(10);
			// The successful ad adds the offered amount: 3000 + 5375 = 8375.
			Assert.Equal(8375, backend.Accounts.Single(a => a.Login == "ann").XP);
			Assert.True(Shown("XP: 8,375"));
			Assert.False(Shown("EARN 5,375 XP"));

			UIHost.Click("Back");
			Host.Run(5);
			LogIn("cat", "catpass");
			Assert.True(Shown("EARN 5,000 XP"));
			UIHost.Click("EarnXP");
			UIHost.Click("Back");
			Host.Run(5);
			Register("dan", "danpass", "Dan");
			// A freshly registered account has no previous login and gets no offer.
			Assert.False(GameObject.Find("EarnXP") || GameObject.Find("WatchAd"));
		}

		// The midgame ad comes on a lobby load after 90 s of play, not at the start (its skip right after the garage:
		// GarageTests).
		[Fact]
		public void LobbyAdComesAfter90Seconds() {
			Lobby();
			Assert.Equal(0, CrazyEvents.Instance.happyTimes);
			// With a 1-second fixed step, 90 frames make 90 s of play. The step is restored before
			// the reload so later frames run at the normal rate.
			Time.fixedDeltaTime = 1;
			Host.Run(90);
			Time.fixedDeltaTime = 1 / 60f;
			Host.LoadScene("Lobby");
			Host.Run(2);
			Assert.Equal(1, CrazyEvents.Instance.happyTimes);
		}

		[Fact]
		public void SponsorLinkOpensTheSponsor() {
			Lobby();
			// A click at the screen centre lands on the sponsor link, and Host records the URL it
			// opens.
			Host.Click(Screen.width / 2, Screen.height / 2);
			Host.Run(2);
			Assert.Equal(new[] { "https://games.example" }, Host.OpenedURLs);
		}

		// Hidden in fullscreen, the fullscreen button comes back in a window and goes fullscreen.
		[Fact]
		public void FullscreenButtonAfterLeavingFullscreen() {
			Screen.fullScreen = true;
			Host.LoadScene("Lobby");
			// The button is enabled after the load but before any frame runs, so the first frames
			// already see fullscreen.
			Game.s.fullscreenBtnEnabled = true;
			Host.Run(2);
			Assert.False(SplashUI.s.bFullscreen.gameObject.activeSelf);
			Screen.fullScreen = false;
			// The frames let the lobby notice the change back to a window and show the button.
			Host.Run(60);
			Assert.True(UIHost.Click("Fullscreen"));
			Assert.True(Screen.fullScreen);
		}

		// ---- hover cursor

		[Fact]
		public void HoverCursorOnButtonsThatCanBeClicked() {
			backend.AddAccount("ann", "annpass", "Ann");
			Lobby();
			LogIn("ann", "annpass");
			UIHost.Hover(GameObject.Find("Leaders"));
			// Hovering a clickable button swaps in the game's hover cursor, and hovering nothing
			// restores the default (null).
			Assert.Equal(Game.s.cursorHover, Host.CursorTexture);
			UIHost.Hover(null);
			Assert.Null(Host.CursorTexture);

			Scenes.RemoteRoom("Full", "Race", "A", "B", "C", "D", "E", "F", "G", "H");
			Host.Run(70);
			// The full room's button is not interactable, so hovering it leaves the default
			// cursor.
			UIHost.Hover(Host.FindAll<Button>().First(b => !b.IsInteractable()).gameObject);
			Assert.Null(Host.CursorTexture);
		}
	}
}
