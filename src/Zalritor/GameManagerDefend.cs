using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
	// The defend mode: the client's lives, the victims and their homes, the escape vehicle's spawn.
	public class GameManagerDefend : MonoBehaviour {
		public static GameManagerDefend s;
		public int playerLives = 3;
		public List<Transform> victimHomes = new List<Transform>();
		[System.NonSerialized] public int totalVictims, totalVictimsAbducted, numVictimsRescued, playerLivesRemaining, totalBucksEarnedForRescues, totalEnemiesKilled;
		[System.NonSerialized] public List<Player> victims = new List<Player>();
		[System.NonSerialized] public Transform escapeVehicleSpawn;

		void Awake() {
			s = this;
		}

		public void startGame() {
			playerLivesRemaining = playerLives;
			totalVictims = victims.Count;
			CanvasDefender canvas = CanvasGame.s as CanvasDefender;
			if (canvas) {
				canvas.init(this);
			}
		}

		public void incrementTotalEnemiesKIlled(int total) {
			totalEnemiesKilled = total;
			CanvasGame.s.updateStats();
		}

		// A bot killed a player: the client loses a life, and the round ends with the last one.
		public void botKill(Player bot, Player playerKilled) {
			if (playerKilled.isClient && --playerLivesRemaining <= 0) {
				Game.s.endRound();
			}
			CanvasGame.s.updateStats();
		}

		public void assignEscapeVehicleSpawn(Transform spawn) {
			escapeVehicleSpawn = spawn;
		}
	}
}
