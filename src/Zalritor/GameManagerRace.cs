using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Zalritor {
	// The race mode's game manager: racers choose no team; each round the bots go back to the start, a 3-2-1 countdown starts
	// the race for every car at once, the clock shows the race time until the car finishes, and each place earns XP.
	public class GameManagerRace : GameManager {
		public int xpPerPlace = 20;
		bool timing;

		public override void startGame() {
			base.startGame();
			Game.OnGameStateChanged += onGameStateChanged;
			if (!g.hasClient) {
				startClient(singlePlayerTeam.ToString().ToLower());
			}
		}

		void OnDestroy() {
			Game.OnGameStateChanged -= onGameStateChanged;
		}

		void onGameStateChanged(GameState state) {
			if (state == GameState.Battle) {
				StartCoroutine(countdownToRace());
			} else if (state == GameState.Results) {
				finish();
			}
		}

		IEnumerator countdownToRace() {
			while (!g.hasClient) {
				yield return null;
			}
			g.client.curEntity.startFreezeMode();
			if (BotManager.s) {
				foreach (Player bot in BotManager.s.bots) {
					bot.curEntity.beginNextRound();
				}
			}
			for (int i = 3; i > 0; i--) {
				CanvasGame.s.tInfoCenter.text = "" + i;
				yield return new WaitForSeconds(1);
			}
			CanvasGame.s.tInfoCenter.text = "";
			g.client.drivingCar.netcar.startRace();
		}

		public void StartRace() {
			Game.rankCount = 0;
			foreach (Player p in g.getAllPlayers()) {
				p.rankWon = 0;
			}
			g.startTime = Time.time;
			timing = true;
			if (g.hasClient) {
				g.client.curEntity.stopFreezeMode();
			}
			g.startGameState(GameState.Racing);
		}

		void Update() {
			if (timing) {
				g.elapsedTime = Time.time - g.startTime;
				CanvasGame.s.txtClock.text = Game.getClockTxt((float)g.elapsedTime, true);
			}
		}

		// The client's car crossed the finish, or the round is over: the clock stops.
		public override void finish() {
			timing = false;
		}

		public override int getMyRankPointsEarned(int rankWon) {
			if (rankWon <= 0) {
				return 0;
			}
			return Mathf.RoundToInt(Mathf.Max(0, Game.totalRacers + 1 - rankWon) * xpPerPlace * GameData.s.settings.earnXPcoef);
		}

		// The board lists the finishers by place, then the others.
		public override void sortThePlayerList() {
			base.sortThePlayerList();
			int[] places = sortedPlayerList.Select(p => p.rankWon > 0 ? p.rankWon : int.MaxValue).ToArray();
			Array.Sort((int[])places.Clone(), sortedPlayerList);
			Array.Sort(places, sortedPlayerListResults);
		}
	}
}
