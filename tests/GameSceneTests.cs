using System;
using System.IO;
using System.Linq;
using Backend;
using CodeStage.AntiCheat.Detectors;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// The game scene: a room made in the lobby, the player at its base, rounds, XP, chat, menus, reports, hotkeys and
	// the idle kick.
	public class GameSceneTests : GameTest {
		static string Scene => SceneManager.GetActiveScene().name;
		static string Row(int i, string text) => ResultsScreen.s.playerResultsParentTF.GetChild(i).Find(text).GetComponent<Text>().text;
		static string Informed => string.Join("|", GameObject.FindGameObjectsWithTag("informTxt").Select(t => t.GetComponent<TextMesh>().text));

		// ---- 1. Join

		[Fact]
		public void JoinSpawnsAtTheTeamBaseAndOthersComeAndGo() {
			Join("Arena");
			Player me = Game.s.client;
			Assert.Equal("Arena", Scene);
			Assert.Equal("red", me.teamName);
			Assert.Equal(Base.red.spawnTF.position, me.curEntity.tf.position);
			Assert.Equal("Ann  [3],", PhotonNetwork.room.CustomProperties["roomNicknames"]);
			me.netPlayer.showFireAim(Vector3.forward, Vector3.forward); // alone: shown to nobody, nothing sent
			Player bob = Remote("Bob", "blue", 2500);
			me.netPlayer.showFireAim(Vector3.forward, Vector3.forward);
			Assert.Single(PhotonHost.SentRPCs, r => r.method == "RPCshowFireAim");
			Assert.Contains(bob, Game.s.otherPlayers);
			Assert.Equal(5, bob.curLevel);
			Assert.Equal(Base.blue, bob.curEntity.homeBase);
			Assert.True(bob.isEnemy);
			PhotonHost.RemoveRemotePlayer(PhotonNetwork.otherPlayers[0]);
			Host.Run(2);
			Assert.Empty(Game.s.otherPlayers);
			Assert.False(bob.curEntity);
			Assert.Equal("Ann  [3],", PhotonNetwork.room.CustomProperties["roomNicknames"]);
		}

		// A joiner is put on the weaker team (blue: red has two players of three), takes the master's clock and is handed
		// the other players' cars.
		[Fact]
		public void JoinerGoesToTheWeakerTeam() {
			Lobby();
			Example.Scenes.RemoteRoom("Fun", "Arena", "Cat", "Dan", "Eve").CustomProperties["curTimeLeft"] = 250.0;
			Join("Arena", null, room: "Fun");
			Assert.Equal("Arena", Scene);
			Assert.Equal("blue", Game.s.client.teamName);
			Assert.False(CanvasGame.s.panelChooseTeam.activeSelf);
			Host.Run(70);
			Assert.Equal("04:10", CanvasGame.s.txtClock.text);
			Assert.Equal(new[] { "Cat 100", "Dan 100", "Eve 100" }, Game.s.otherPlayers.Select(p => p.nickname + " " + p.curEntity.health));
			Assert.Equal(new[] { true, false, true }, Game.s.otherPlayers.Select(p => p.isEnemy));
		}

		[Fact]
		public void MultiplayerWithoutLoginGoesBackToTheLobby() {
			Host.LoadScene("Arena");
			Host.Run(60);
			Assert.Equal("Lobby", Scene);
		}

		// ---- 2. Rounds

		[Fact]
		public void RoundEndsInResultsSortedByScoreThenTheNextRoundStarts() {
			Join("Arena", roundSecs: 5);
			Player bob = Remote("Bob");
			PhotonHost.SetRemotePlayerProperties(PhotonNetwork.otherPlayers[0], new Hashtable { { "xpEarned", "40" } });
			From(bob, "RPCnewKill", bob.photonID, Game.s.client.photonID);
			Assert.Equal(1, (int)PhotonNetwork.room.CustomProperties["blueKills"]);
			Assert.Equal("Kills: 1  Flags: 0", CanvasGame.s.txtTeamBlue.text);
			Assert.True(Host.RunUntil(() => ResultsScreen.s.mainPanel.activeSelf, 400));
			Assert.Equal(GameState.Results, Game.s.gameState);
			Assert.Equal("BLUE Won most Kills! (x2 XP)", ResultsScreen.s.resultsMsgTxt.text);
			Assert.Equal(new[] { "Bob", "Ann" }, new[] { Row(0, "Text_Name"), Row(1, "Text_Name") });
			Assert.Equal("80", Row(0, "Text_XP"));
			Assert.Equal("1", Row(0, "Text_Kills"));
			Assert.True(GameObject.Find("BaseTeam-blue").transform.Find("Fireworks/Sparks").gameObject.activeSelf);
			Assert.False(CanvasGame.s.txtClock.gameObject.activeSelf);
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Battle, 700));
			Assert.False(ResultsScreen.s.mainPanel.activeSelf);
			Assert.Equal(0, (int)PhotonNetwork.room.CustomProperties["blueKills"]);
			Assert.Equal(0, Game.s.client.getXPearned());
			Assert.True(CanvasGame.s.txtClock.gameObject.activeSelf);
		}

		// ---- 3. XP

		// The winners' XP counts twice; what a later round earns is saved on top.
		[Fact]
		public void XPEarnedIsSavedWithTheWinnersBonus() {
			Join("Arena", roundSecs: 5);
			Player bob = Remote("Bob", "blue", 2500);
			From(bob, "RPCnewKill", Game.s.client.photonID, bob.photonID);
			Assert.Equal(1025, Game.s.client.curXP);
			Assert.Equal("+25xp", CanvasGame.s.tXPmsg.text);
			Assert.True(Host.RunUntil(() => Posted("playerUpdate").Length > 0, 400));
			Host.Run(10);
			Request save = Posted("playerUpdate")[0];
			Assert.Equal(("ann", "Ann", "1050"), (save.Get("login"), save.Get("nickname"), save.Get("xp")));
			Assert.Equal(8, save.Get("hash").Length);
			Assert.Equal(1050, backend.Accounts.Single(a => a.Login == "ann").XP);
			GameData.s.settings.totalTimePerRound = 300;
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Battle, 700));
			From(bob, "RPCnewKill", Game.s.client.photonID, bob.photonID);
			GameManager.s.LeaveRoom();
			Assert.True(Host.RunUntil(() => Scene == "Lobby", 120));
			Assert.Equal(1075, backend.Accounts.Single(a => a.Login == "ann").XP);
		}

		// A guest's XP is not sent; a second save in the same round is refused; without a gain nothing is sent.
		[Fact]
		public void XPIsNotSentForGuestsTwiceOrWithoutGain() {
			Join("Arena", roundSecs: 5);
			Game.s.saveClientXP();
			Assert.Empty(Posted("playerUpdate"));
			Assert.True(Game.s.client.savedClientXP);
			Game.s.client.addXPearned(10);
			Game.s.saveClientXP();
			Host.Run(10);
			Assert.Empty(Posted("playerUpdate"));
			Game.s.client.savedClientXP = false;
			phpLogin.isGuest = true;
			Game.s.saveClientXP();
			Host.Run(10);
			Assert.Empty(Posted("playerUpdate"));
			Assert.Equal("You must Login to save XP!", Informed);
		}

		// ---- 4. Chat

		[Fact]
		public void ChatLineGoesToEveryPlayer() {
			Join("Arena");
			Player bob = Remote("Bob");
			PhotonHost.ClearSentRPCs();
			Host.Press(KeyCode.Return);
			Host.Step();
			Assert.True(mgChat.s.inputField.isFocused);
			Assert.True(UIHost.Type("ChatField", "hello all"));
			Host.Press(KeyCode.Return);
			Host.Step();
			Assert.Equal("[Ann] hello all\n", mgChat.s.chatText.text);
			Assert.Contains(PhotonHost.SentRPCs, r => r.method == "ReceiveProtectedChatMessage" && (string)r.args[0] == "[Ann] hello all");
			From(bob, "ReceiveProtectedChatMessage", "[Bob] hi", "bob", "");
			Assert.EndsWith("[Bob] hi\n", mgChat.s.chatText.text);
		}

		// Lines from blocked logins are dropped, only the last 25 are kept, words are cleaned, "/" lines are commands.
		[Fact]
		public void ChatFiltersKeepsTheLast25AndTakesCommands() {
			backend.AddAccount("ann", "secret", "Ann", 1000).BlockedLogins.Add("eve");
			Join("Arena");
			Player eve = Remote("Eve");
			From(eve, "ReceiveProtectedChatMessage", "[Eve] spam", "eve", "");
			Assert.Empty(mgChat.s.messages);
			for (int i = 0; i < 30; i++) {
				From(eve, "ReceiveProtectedChatMessage", "line " + i, "bob", "");
			}
			Assert.Equal(25, mgChat.s.messages.Count);
			Assert.Equal("line 5", mgChat.s.messages[0]);
			PhotonHost.ClearSentRPCs();
			Assert.True(UIHost.Type("ChatField", "/console"));
			Host.Press(KeyCode.Return);
			Host.Step();
			Assert.True(Admin.s.console.activeSelf);
			Assert.Empty(PhotonHost.SentRPCs);
			UIHost.Type("ChatField", "you bitch");
			Host.Press(KeyCode.Return);
			Host.Step();
			Assert.Equal("[Ann] you  ♥ ", mgChat.s.messages.Last());
		}

		// ---- 5. Pause and graphics menus

		[Fact]
		public void PauseMenuShowsPlayerInfoAndGoesBackToTheLobby() {
			Join("Arena");
			Host.Press(KeyCode.Escape);
			Host.Step();
			Assert.True(PauseMenuPanel.s.isVisible);
			Assert.Equal(new[] { "Level: 3", "XP: 1,000", "Need: 600" }, new[] { PauseMenuPanel.s.tLevel.text, PauseMenuPanel.s.tXP.text, PauseMenuPanel.s.tNeed.text });
			Assert.True(UIHost.Click("Graphics"));
			Assert.True(UIHost.Click("Shadows"));
			Assert.Equal(0, PlayerPrefs.GetInt("GraphicsPanel.Shadows"));
			Assert.Equal(1, QualitySettings.shadowDistance);
			Assert.Equal("OFF", GameObject.Find("Shadows").transform.Find("Val").GetComponent<Text>().text);
			Assert.True(UIHost.Click("GraphicsDone"));
			Assert.True(UIHost.Click("BackToLobby"));
			Assert.True(Host.RunUntil(() => Scene == "Lobby", 120));
			Assert.False(PhotonNetwork.inRoom);
		}

		// Switching team is offered only toward the weaker team and brings the player back on the other team.
		[Fact]
		public void SwitchTeamGoesToTheWeakerTeam() {
			Join("Arena");
			Player bob = Remote("Bob");
			Game.s.updateTeamStats();
			Assert.False(PauseMenuPanel.s.btnSwitchTeam.interactable);
			for (int i = 0; i < 5; i++) {
				From(bob, "RPCnewKill", Game.s.client.photonID, bob.photonID);
			}
			Assert.True(PauseMenuPanel.s.btnSwitchTeam.interactable);
			Assert.Equal("Switch Team", PauseMenuPanel.s.btnSwitchTeam.GetComponentInChildren<Text>(true).text);
			Host.Press(KeyCode.Escape);
			Host.Step();
			Assert.True(UIHost.Click("SwitchTeam"));
			Assert.True(Host.RunUntil(() => Game.s.hasClient && Game.s.client.teamName == "blue", 300));
			Assert.Equal(2, PhotonNetwork.room.PlayerCount);
			Assert.Equal("Bob", Game.s.otherPlayers.Single().nickname); // his car handed over again at the join
		}

		// Alone, the player leaves the room at once, makes it anew and chooses a team again: the car is at that team's base.
		[Fact]
		public void SwitchTeamAloneChoosesTheTeamAgain() {
			Join("Arena");
			Host.Press(KeyCode.Escape);
			Host.Step();
			Assert.True(UIHost.Click("SwitchTeam"));
			Assert.True(Host.RunUntil(() => CanvasGame.s && CanvasGame.s.panelChooseTeam.activeSelf, 300));
			Assert.True(UIHost.Click("Blue"));
			Assert.Equal(Base.blue.spawnTF.position, Game.s.client.curEntity.tf.position);
		}

		// A report from the pause menu goes to reportPlayer.php with the reported player's login; the backend prints it and
		// `show` prints the thanks (a 3D text).
		[Fact]
		public void ReportAPlayer() {
			Join("Arena");
			Remote("Bob");
			Host.Press(KeyCode.Escape);
			Host.Step();
			Assert.True(UIHost.Click("ReportPlayer"));
			StringWriter log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);
			try {
				Assert.True(UIHost.Click("Report"));
				Assert.True(Host.RunUntil(() => Informed == "Thank You!", 60));
				Example.Program.Command("show");
			} finally {
				Console.SetOut(stdout);
			}
			Request report = Posted("reportPlayer").First(r => r.Get("type") == "cheating");
			Assert.Equal(("bob", "ann"), (report.Get("reportLogin"), report.Get("login")));
			Assert.Contains("backend: cheating report from ann on bob: nickname Ann, level 3, reportSpeed 0", log.ToString());
			Assert.Contains("\n  3D Thank You!", log.ToString());
			Assert.False(PauseMenuPanel.s.isVisible);
		}

		// ---- 6. Instructions, state-exclusive objects, distance

		[Fact]
		public void InstructionsHideOnInputAndFarObjectsHide() {
			Join("Arena");
			GameObject instructions = GameObject.Find("Instructions");
			Host.Run(60);
			Assert.True(instructions.activeSelf);
			Host.Press(KeyCode.W);
			Host.Run(40);
			Assert.False(instructions.activeSelf);
			GameObject beacon = GameObject.Find("Tower").transform.Find("Beacon").gameObject;
			Assert.True(beacon.activeSelf);
			Game.s.client.curEntity.startFreezeMode();
			Game.s.client.curEntity.tf.position = new Vector3(0, 1, 400);
			Host.Run(70);
			Assert.False(beacon.activeSelf);
			Game.s.startGameState(GameState.Results);
			Assert.False(CanvasGame.s.txtClock.gameObject.activeSelf);
		}

		// ---- 7. Anti-cheat reports

		[Fact]
		public void SpeedingPlayerIsReported() {
			Join("Arena");
			Player bob = Remote("Bob");
			// HackOff divides by the wall clock: Bob's step each half second grows (by less than the 400 m that it takes
			// for a portal jump, the first two steps too) until he is reported, however long the frames take.
			float z = 0;
			for (int i = 0; i < 60 && !Posted("reportPlayer").Any(r => r.Get("reportLogin") == "bob"); i++) {
				z += 50 + 250 * i;
				PhotonHost.Deliver(bob.netPlayer.photonView, new Vector3(0, 1, z), Quaternion.identity, Vector3.zero, Vector3.zero, Vector3.zero, 1f, 1f, 0f, false);
				Host.Run(30);
			}
			Request report = Posted("reportPlayer").Single(r => r.Get("reportLogin") == "bob");
			Assert.Equal(("Speeding", "ann", "Bob"), (report.Get("type"), report.Get("login"), report.Get("reportNickname")));
			Assert.True(bob.reported);
			Assert.True(int.Parse(report.Get("reportSpeed")) > 260);
		}

		// The speed-hack detector's callback reports this player; analyze() asks the owner, whose answer is posted.
		[Fact]
		public void SpeedHackAndAnalysisAreReported() {
			Join("Arena");
			Player bob = Remote("Bob");
			Host.Step(); // Bob's HackOff starts: the report below may be posted before a frame has run
			SpeedHackDetector.Callback();
			// HackOff times speed by the wall clock, which frames here outrun: a "Speeding" report may come too.
			Assert.True(Host.RunUntil(() => Posted("reportPlayer").Any(r => r.Get("type") == "SpeedHack"), 120));
			Request hack = Posted("reportPlayer").First(r => r.Get("type") == "SpeedHack");
			Assert.Equal(("ann", ""), (hack.Get("reportLogin"), hack.Get("previousLogin")));
			Assert.Equal("ann", PlayerPrefs.GetString("PL"));
			PhotonHost.ClearSentRPCs();
			bob.GetComponent<HackOff>().analyze();
			Assert.Contains(PhotonHost.SentRPCs, r => r.method == "RPCanalyzePlayer" && r.target == PhotonNetwork.otherPlayers[0]);
			From(bob, "RPCreceiveAnalysis", "== Bob ==", "bob");
			Assert.True(Host.RunUntil(() => Posted("analyzePlayer").Any(), 120));
			Assert.Equal(("bob", "== Bob =="), (Posted("analyzePlayer")[0].Get("analyzeLogin"), Posted("analyzePlayer")[0].Get("analysis")));
			From(Game.s.client, "RPCanalyzePlayer", PhotonNetwork.otherPlayers[0]);
			var answer = PhotonHost.SentRPCs.Last();
			Assert.Equal("RPCreceiveAnalysis", answer.method);
			Assert.StartsWith("============ Ann ============", (string)answer.args[0]);
		}

		// A speed hack found while the team is still being chosen is reported once the player is in.
		[Fact]
		public void SpeedHackBeforeTheTeamChoiceIsReported() {
			Lobby();
			UIHost.Click("PlayAsGuest");
			Assert.True(Host.RunUntil(() => UIHost.Click("RoomBtn(Clone)"), 300));
			UIHost.Click("Map_Arena");
			Assert.True(Host.RunUntil(() => UIHost.Click("Play"), 10));
			Assert.True(Host.RunUntil(() => CanvasGame.s && CanvasGame.s.panelChooseTeam.activeSelf, 300));
			SpeedHackDetector.Callback();
			Host.Run(90);
			UIHost.Click("Red");
			Assert.True(Host.RunUntil(() => Posted("reportPlayer").Any(r => r.Get("type") == "SpeedHack"), 120));
		}

		// ---- 8. Developer hotkeys and recording

		static void Shift(KeyCode key) {
			Host.Hold(KeyCode.LeftShift);
			Host.Press(key);
			Host.Step();
			Host.Release(KeyCode.LeftShift);
		}

		[Fact]
		public void TestBuildHotkeys() {
			Example.Program.Options(new[] { "TEST" });
			Join("Arena");
			PlayerEntity car = Game.s.client.curEntity;
			Shift(KeyCode.I);
			Shift(KeyCode.K);
			Assert.True(car.isAlive);
			Shift(KeyCode.M);
			Assert.Equal(200, car.maxHealth);
			Shift(KeyCode.T);
			Host.Step();
			Assert.Equal(0, car.turboJuiceBurnRate);
			Shift(KeyCode.G);
			Assert.Equal(FlagManager.s.flagBlue, car.flagAttached);
			Shift(KeyCode.C);
			Assert.True(Admin.s.console.activeSelf);
			Shift(KeyCode.Q);
			Assert.Equal(GameState.Results, Game.s.gameState);
		}

		[Fact]
		public void HotkeysDoNothingInAReleaseBuild() {
			Join("Arena");
			Shift(KeyCode.Q);
			Shift(KeyCode.K);
			Assert.Equal(GameState.Battle, Game.s.gameState);
			Assert.True(Game.s.client.isAlive);
		}

		[Fact]
		public void RecordingLogsEachReceivedState() {
			Join("Arena");
			Player bob = Remote("Bob");
			GameManager.s.isRecording = true;
			StringWriter log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);
			try {
				PhotonHost.Deliver(bob.netPlayer.photonView, new Vector3(5, 1, 5), Quaternion.identity, Vector3.zero, Vector3.forward, Vector3.zero, 0.5f, 0.5f, 0.25f, true);
			} finally {
				Console.SetOut(stdout);
			}
			Assert.Contains("===========Bob==============", log.ToString());
			Assert.Contains("steer: 0.25", log.ToString());
			Assert.Contains("turboActive: True", log.ToString());
			Assert.True(((mgCar)bob.curEntity).turboActive);
		}

		// ---- 9. Idle kick and disconnects

		// Other idle players are kicked once a second, also after the first round (one idle watch, not one per round).
		[Fact]
		public void IdlePlayersAreKickedOnceASecond() {
			Join("Arena", roundSecs: 5);
			GameData.s.settings.waitBetweenRounds = 1;
			Player bob = Remote("Bob");
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Results, 400));
			GameData.s.settings.totalTimePerRound = 300;
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Battle, 200));
			Host.Hold(KeyCode.W);
			Assert.True(Host.RunUntil(() => PhotonHost.SentRPCs.Any(r => r.method == "RPCkickPlayer"), 200 * 60));
			PhotonHost.ClearSentRPCs();
			Host.Run(60);
			Assert.Single(PhotonHost.SentRPCs, r => r.method == "RPCkickPlayer" && (int)r.args[0] == bob.photonID);
			Assert.Equal("Arena", Scene);
		}

		[Fact]
		public void IdleClientIsWarnedThenLeaves() {
			Join("Arena");
			Host.Run(186 * 60);
			Assert.StartsWith("[INACTIVE] You will be logged out in:", Informed);
			Assert.True(Host.RunUntil(() => Scene == "Lobby", 10 * 60));
		}

		// A kick from another player takes the player back to the lobby; so does a lost connection, whose cause is
		// logged there once.
		[Fact]
		public void KickAndLostConnectionGoBackToTheLobby() {
			Join("Arena");
			Player bob = Remote("Bob");
			From(bob, "RPCkickPlayer", Game.s.client.photonID, bob.photonID);
			Assert.True(Host.RunUntil(() => Scene == "Lobby", 120));
			Assert.True(Host.RunUntil(() => GameObject.Find("RoomBtn(Clone)"), 300));
			UIHost.Click("RoomBtn(Clone)");
			Assert.True(Host.RunUntil(() => UIHost.Click("Play"), 10));
			Assert.True(Host.RunUntil(() => Scene == "Arena" && Game.s.hasClient, 300));
			PhotonHost.LoseConnection(DisconnectCause.DisconnectByServer);
			Assert.True(Host.RunUntil(() => Scene == "Lobby", 120));
			Assert.True(Host.RunUntil(() => Posted("log").Any(), 300));
			Host.Run(90);
			Assert.Equal("ConnectionFail: DisconnectByServer", Posted("log").Single().Get("cause"));
		}
	}
}
