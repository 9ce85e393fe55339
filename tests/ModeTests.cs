using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Example;
using Xunit;
using Zalritor;

namespace Tests {
	// The modes: capture the flag (Arena), soccer (Soccar), race (Race), defend (Defend), and the bots that fill them.
	// Cars are put where they would drive to.
	public class ModeTests : GameTest {
		// A guest in a new room on the map, red where the map offers a team (not in a race), or in the listed room of others;
		// the battle has begun.
		Player Join(string map, string room = null) {
			base.Join(map, map == "Race" || room != null ? null : "Red", true, room);
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Battle, 300));
			return Game.s.client;
		}

		static void DriveTo(Player p, Vector3 pos) {
			p.curEntity.tf.position = pos;
			Host.Run(2);
		}

		static string[] ResultNames() {
			return ResultsScreen.s.playerResultsParentTF.GetComponentsInChildren<Transform>().Where(t => t.name == "Text_Name").Select(t => t.GetComponent<Text>().text).ToArray();
		}

		// Each flag at its own spawn, as a new room (before the client is in) draws them.
		[Fact]
		public void FlagIsGrabbedAtItsSpawnAndCapturedAtHome() {
			Player me = Join("Arena");
			Flag blue = FlagManager.s.flagBlue, red = FlagManager.s.flagRed;
			Game.s.hasClient = false;
			for (int i = 0; i < 10; i++) Assert.NotEqual(FlagManager.s.GetFlagPosNum(TeamName.Red), FlagManager.s.GetFlagPosNum(TeamName.Blue));
			Game.s.hasClient = true;
			Assert.Equal(GameObject.Find("FlagSpawns").transform.GetChild((int)PhotonNetwork.room.CustomProperties["flagPosNum_blue"]).position, blue.tf.position);
			DriveTo(me, blue.tf.position);
			Assert.Same(blue, me.curEntity.flagAttached);
			Assert.Equal("" + me.photonID, PhotonNetwork.room.CustomProperties["flagOwner_blue"]);
			Host.Run(5 * 60);
			DriveTo(me, red.tf.position);
			Assert.Equal(1, Game.s.teamRedFlags);
			Assert.Equal(1, me.flagsWon);
			Assert.True(me.getXPearned() > 0);
			Assert.True(blue.attachedToBase);
			Assert.Equal("", PhotonNetwork.room.CustomProperties["flagOwner_blue"]);
		}

		// A flag without a Trail (an optional child) is grabbed all the same: the room names its carrier.
		[Fact]
		public void FlagWithoutTrailIsGrabbed() {
			Player me = Join("Arena");
			Flag old = FlagManager.s.flagBlue;
			old.tf.Find("Trail").name = "Smoke";
			Flag blue = Object.Instantiate(old, old.tf.parent);
			Object.Destroy(old.gameObject);
			Host.Step();
			DriveTo(me, blue.tf.position);
			Assert.Equal("" + me.photonID, PhotonNetwork.room.CustomProperties["flagOwner_blue"]);
		}

		// A teammate carrying the enemy flag drops it after 200 s (his team is told) and an enemy carrying ours when he dies;
		// a teammate's capture gives assist XP.
		[Fact]
		public void CarriedFlagDropsOnTimeoutAndDeath() {
			Player me = Join("Arena");
			Player bob = Remote("Bob", "blue"), tim = Remote("Tim", "red");
			Flag red = FlagManager.s.flagRed;
			From(tim, "RPCgrabFlag", PhotonNetwork.ServerTimestamp, tim.photonID, "blue");
			Assert.Same(FlagManager.s.flagBlue, tim.curEntity.flagAttached);
			Host.Run(100 * 60);
			me.timeOfLastActivity = Time.time; // driving about, not idle
			Assert.True(Host.RunUntil(() => !tim.curEntity.flagAttached, 100 * 60 + 10));
			Assert.Equal("blue Flag has Returned To Base!", Game.s.lastInformMsg);
			From(bob, "RPCgrabFlag", PhotonNetwork.ServerTimestamp + 1, bob.photonID, "red");
			From(bob, "RPCselfDestruct", bob.photonID, "self destructed!");
			Assert.Null(bob.curEntity.flagAttached);
			Assert.True(red.attachedToBase);

			me.damageICausedSinceCapture = 10;
			From(tim, "RPCgrabFlag", PhotonNetwork.ServerTimestamp + 2, tim.photonID, "blue");
			From(tim, "RPCflagWon", tim.photonID, "Tim captured the flag!");
			Assert.Equal(1, Game.s.teamRedFlags);
			Assert.Equal(30, me.getXPearned());
			Assert.True(FlagManager.s.flagBlue.attachedToBase);
		}

		// The bots wait for the kick-off countdown as the client does, then drive the ball (through the physics) into a goal;
		// a goal turns every net yellow.
		[Fact]
		public void BotsScoreGoalsAndTheNextRoundResetsBallAndCars() {
			Player me = Join("Soccar");
			MeshRenderer net = GameObject.Find("GoalBlue").GetComponent<MeshRenderer>(), redNet = GameObject.Find("GoalRed").GetComponent<MeshRenderer>();
			Color white = net.materials[0].color;
			Assert.True(GameManager.s.countingToNextRound);
			Assert.True(Host.RunUntil(() => !GameManager.s.countingToNextRound, 200));
			Assert.All(BotManager.s.bots, b => Assert.True(Vector3.Distance(b.tf.position, b.curEntity.homeBase.spawnTF.position) < 3));
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.GoalWon, 1200));
			Player scorer = BotManager.s.bots.Single(b => b.goalsWon == 1);
			Assert.Equal(1, scorer.teamNameEnum == TeamName.Red ? Game.s.teamRedGoals : Game.s.teamBlueGoals);
			Assert.Equal(Game.s.teamRedGoals, (int)PhotonNetwork.room.CustomProperties["redGoals"]);
			Assert.Equal(Color.yellow, net.materials[0].color);
			Assert.Equal(Color.yellow, redNet.materials[0].color);
			DriveTo(me, new Vector3(30, 1, 30));
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Battle, 600));
			Assert.Equal(white, net.materials[0].color);
			Assert.Equal(new Vector3(0, 1, 0), SoccarBall.s.tf.position);
			Assert.Equal(Base.red.spawnTF.position, me.curEntity.tf.position);
		}

		// A ball nobody of the scoring side touched, into the red goal, counts for blue; a goal just before the end
		// of the round does not take the results screen back to battle.
		[Fact]
		public void GoalScoresForTheSideOppositeTheGoal() {
			Join("Soccar");
			SoccarBall.s.rb.position = SoccarBall.s.tf.position = new Vector3(0, 1, -119);
			SoccarBall.s.rb.velocity = new Vector3(0, 0, -30);
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.GoalWon, 30));
			Assert.Equal(1, Game.s.teamBlueGoals);
			Assert.Equal(0, Game.s.teamRedGoals);
			Game.s.beganTimeLeft = Time.time - Game.s.startTime + 2;
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Results, 200));
			Host.Run(9 * 60);
			Assert.Equal(GameState.Results, Game.s.gameState);
		}

		// In a room without bots the client's car drives the ball: under throttle the ball bounces off it ahead, and as
		// they part the ball's own collision names the client its toucher, whose goal it is.
		[Fact]
		public void ClientsCarDrivesTheBallIntoTheGoal() {
			Player me = Join("Soccar");
			Program.Command("join Bob red");
			Assert.Empty(BotManager.s.bots);
			Assert.True(Host.RunUntil(() => !GameManager.s.countingToNextRound, 300));
			Host.Hold("w");
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.GoalWon, 600));
			Assert.Same(me, SoccarBall.s.lastTouchedBy);
			Assert.Equal(1, me.goalsWon);
			Assert.Equal(1, Game.s.teamRedGoals);
		}

		// A joiner (not the master) takes the ball's last toucher from the room.
		[Fact]
		public void JoinerTakesTheBallsToucherFromTheRoom() {
			Host.LoadScene("Lobby");
			Scenes.RemoteRoom("Fun", "Soccar", "Max");
			Join("Soccar", room: "Fun");
			Assert.False(PhotonNetwork.isMasterClient);
			Player max = Game.s.otherPlayers.Single();
			PhotonNetwork.room.CustomProperties["SoccarBallToucher"] = max.photonID; // as the master writes it
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
			Host.Run(12);
			Assert.Same(max, SoccarBall.s.lastTouchedBy);
			Assert.Equal(0, FlagManager.s.GetFlagPosNum(TeamName.Red)); // a map without flag spawns, a client present
		}

		// Bots race to the finish line and take places 1 to 3; the client's car comes 4th, ranked by the master with its time.
		[Fact]
		public void RaceRanksEachCarAtTheFinishWithItsTime() {
			Player me = Join("Race");
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Racing, 300));
			Assert.True(Host.RunUntil(() => BotManager.s.bots.All(b => b.rankWon > 0), 1500));
			Assert.Equal(new[] { 1, 2, 3 }, BotManager.s.bots.Select(b => b.rankWon));
			DriveTo(me, Game.s.finishBox.transform.position);
			Assert.Equal(GameState.FinishRace, Game.s.gameState);
			Assert.Equal(4, me.rankWon);
			Assert.True(me.rankWonElapsedTime > BotManager.s.bots.Max(b => b.rankWonElapsedTime));
			Assert.Equal(60, me.getXPearned());
			Assert.Equal(new[] { "Bot 1", "Bot 2", "Bot 3", me.nickname }, ResultNames());
		}

		// The client first at the finish: the bots race on and take places 2 to 4 in the order they cross the line.
		[Fact]
		public void BotsRaceOnAfterTheClientFinishes() {
			Player me = Join("Race");
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Racing, 300));
			Host.Run(5 * 60);
			DriveTo(me, Game.s.finishBox.transform.position + new Vector3(-10, 1, 0)); // in its lane, out of the bots' way
			Assert.Equal(1, me.rankWon);
			Assert.True(Host.RunUntil(() => BotManager.s.bots.All(b => b.rankWon > 0), 600));
			Assert.Equal(GameState.FinishRace, Game.s.gameState);
			Player[] crossed = BotManager.s.bots.OrderBy(b => b.rankWonElapsedTime).ToArray();
			Assert.Equal(new[] { 2, 3, 4 }, crossed.Select(b => b.rankWon));
			Assert.True(crossed[0].rankWonElapsedTime > me.rankWonElapsedTime);
		}

		// The cows run for the escape zone while the bots take some; rescues pay at once, the rest at the results; Continue goes to the lobby.
		[Fact]
		public void DefendPaysRescuesAndSurvivorsAndContinuesToTheLobby() {
			DriveTo(Join("Defend"), new Vector3(150, 1, 40)); // out of the bots' range
			GameManagerDefend gm = GameManagerDefend.s;
			CanvasDefender hud = (CanvasDefender)CanvasGame.s;
			Assert.Equal(4, gm.totalVictims);
			Assert.True(Host.RunUntil(() => gm.numVictimsRescued == 1, 3000));
			hud.showResults(false); // the results view hidden: nothing paid, the game runs on
			Host.Run(2);
			Assert.Equal(50, ClientData.s.Bucks);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Results, 3000));
			Assert.Equal(2, gm.totalVictimsAbducted);
			Assert.Equal("You Defended 2 Cows!", hud.resultTxt.text);
			Assert.Equal(1200, ClientData.s.Bucks);
			Assert.Equal("+$1,200", hud.scoreTxt.text);
			Assert.True(UIHost.Click("ResultsContinue"));
			Host.Run(2);
			Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
		}

		// An enemy destroyed pays at once; the bots shoot the client's car in their range (RPCdoDamage, the bot the shooter),
		// and each kill of it (GameManager.botKill) costs a life and brings the vehicle back at the escape vehicle's spawn;
		// the last one ends the round, which then pays nothing more.
		[Fact]
		public void DefendEndsWhenTheLastLifeIsLost() {
			Player me = Join("Defend");
			CanvasDefender hud = (CanvasDefender)CanvasGame.s;
			Player bot = BotManager.s.bots[0];
			bot.curEntity.updateHealth(0, PlayerEntity.InjuryCause.Projectile);
			Assert.Equal(50, ClientData.s.Bucks);
			Assert.Equal("1/3", hud.numEnemiesDestroyedTxt.text);
			// the client drives beside a bot until the bots' shots have cost it a life
			Assert.True(Host.RunUntil(() => {
				if (GameManagerDefend.s.playerLivesRemaining == 2) return true;
				me.curEntity.tf.position = BotManager.s.bots[1].tf.position + new Vector3(20, 0, 0);
				return false;
			}, 400));
			Assert.Equal(1, BotManager.s.bots.Sum(b => b.killsWon));
			Assert.True(Vector3.Distance(GameObject.Find("EscapeVehicleSpawn").transform.position, me.curEntity.tf.position) < 1);
			Assert.Equal("2", hud.numLifesTxt.text);
			GameManager.s.botKill(bot, me);
			GameManager.s.botKill(bot, me);
			Host.Run(2);
			Assert.Equal(GameState.Results, Game.s.gameState);
			Assert.Equal("All your trucks were destroyed!", hud.resultTxt.text);
			Assert.Equal(50, ClientData.s.Bucks);
		}

		// Bots fill the room while the client is alone, each on the weaker team (two a side with the client), leave when a human
		// joins and come back when he leaves (typed).
		[Fact]
		public void BotsLeaveWhenAHumanJoins() {
			Join("Soccar");
			Assert.Equal(3, BotManager.s.bots.Count);
			Assert.Equal(2, Game.s.getAllPlayers().Count(p => p.teamNameEnum == TeamName.Red));
			Assert.Equal(3, Game.s.otherPlayers.Count);
			Program.Command("join Bob blue");
			Host.Run(2);
			Assert.Empty(BotManager.s.bots);
			Assert.Equal(new[] { "Bob" }, Game.s.otherPlayers.Select(p => p.nickname));
			Program.Command("leave Bob");
			Host.Run(2);
			Assert.Equal(3, BotManager.s.bots.Count);
		}
	}
}
