using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// The game scene: a room made in the lobby, the player at its base, rounds, XP, chat, menus and reports.
	public class GameSceneTests : GameTest {
		// Logs in as Ann (xp 1000) in the lobby, creates a room on the Arena map and picks a team there.
		protected void Join(string team = "Red") {
			backend.AddAccount("ann", "secret", "Ann", 1000);
			Host.LoadScene("Lobby");
			Assert.True(Host.RunUntil(() => PhotonNetwork.connected, 300));
			Host.Run(2);
			Assert.True(UIHost.Type("LoginField", "ann"));
			Assert.True(UIHost.Type("PasswordField", "secret"));
			Host.Step();
			UIHost.Click("Login");
			Assert.True(Host.RunUntil(() => phpLogin.logged, 300));
			Assert.True(Host.RunUntil(() => GameObject.Find("RoomBtn(Clone)"), 300));
			UIHost.Click("RoomBtn(Clone)");
			Assert.True(UIHost.Click("Map_Arena"));
			Assert.True(Host.RunUntil(() => CanvasGame.s && CanvasGame.s.panelChooseTeam.activeSelf, 300));
			Assert.True(UIHost.Click(team));
			Assert.True(Host.RunUntil(() => Game.s.hasClient, 60));
		}

		// Another player joins the room and spawns its car.
		protected static Player Remote(string nickname, string team, int xp = 0) {
			PhotonPlayer p = PhotonHost.AddRemotePlayer(nickname, new Hashtable {
				{ "teamName", team }, { "xpEarned", "0" }, { "killsWon", "0" }, { "flagsWon", "0" }, { "xp", "" + xp },
				{ "login", nickname.ToLower() }, { "nickname", nickname }, { "upgrades", "0.0.0.0.0.0.0." },
				{ "drivingCarID", "0" }, { "chosenCarNum", "1" }, { "isBot", "0" } });
			return PhotonHost.InstantiateRemote(p, "NetPlayer", Vector3.zero, Quaternion.identity).GetComponent<Player>();
		}

		[Fact]
		public void JoinSpawnsAtTheTeamBaseAndBalancesOthers() {
			Join();
			Player me = Game.s.client;
			Assert.Equal("Arena", SceneManager.GetActiveScene().name);
			Assert.Equal("red", me.teamName);
			Assert.Equal(Base.red.spawnTF.position, me.curEntity.tf.position);
			Assert.Equal(0, (int)PhotonNetwork.room.CustomProperties["blueKills"]);
			Player bob = Remote("Bob", "blue", 2500);
			Assert.Contains(bob, Game.s.otherPlayers);
			Assert.Equal(5, bob.curLevel);
			Assert.Equal(Base.blue, bob.curEntity.homeBase);
			PhotonHost.RemoveRemotePlayer(PhotonNetwork.otherPlayers[0]);
			Host.Run(2);
			Assert.Empty(Game.s.otherPlayers);
		}
	}
}
