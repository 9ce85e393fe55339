using UnityEngine;

namespace Zalritor {
	// The race mode's game manager: a race starts for every car at once.
	public class GameManagerRace : GameManager {
		public void StartRace() {
			Game.rankCount = 0;
			g.startTime = Time.time;
			if (g.hasClient) {
				g.client.curEntity.stopFreezeMode();
			}
			g.startGameState(GameState.Racing);
		}
	}
}
