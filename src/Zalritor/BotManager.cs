using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
	// Bots that fill the round while this client plays alone; they leave when another human joins.
	public class BotManager : MonoBehaviour {
		public static BotManager s;
		public bool dbMode;
		public int maxSpawnCount = 5;
		[System.NonSerialized] public bool isActive;
		[System.NonSerialized] public List<Player> bots = new List<Player>();

		void Awake() {
			s = this;
		}

		// Bots join the teams in turn, each in the first car, at its base.
		public void startSpawnBots() {
			isActive = true;
			for (int i = bots.Count; i < maxSpawnCount; i++) {
				Player bot = new GameObject("Bot " + (i + 1)).AddComponent<Player>();
				bot.isBot = true;
				bot.nickname = bot.name;
				bot.init(false, -(i + 1), -(i + 1), i % 2 == 0 ? "red" : "blue", 0, false);
				if (bot.curEntity.homeBase) {
					bot.curEntity.initPos(bot.curEntity.homeBase.spawnTF);
				}
				bot.assignIsEnemy();
				bots.Add(bot);
				Game.s.addOtherPlayer(bot);
			}
		}

		public void otherPlayerJoinedRoom() {
			foreach (Player bot in bots) {
				Game.s.removeOtherPlayer(bot);
				Destroy(bot.curEntity.gameObject);
				Destroy(bot.gameObject);
			}
			bots.Clear();
			isActive = false;
		}

		public void allPlayersLeftRoom() {
			startSpawnBots();
		}

		public void goalWon(PlayerEntity scorer) {
			Game.s.addTeamGoal(scorer.player.teamNameEnum, scorer.player);
		}
	}
}
