using UnityEngine;

namespace Zalritor {
	// Fireworks of the winning base, or a race's finish line: its children show while active.
	public class FinishBox : MonoBehaviour {
		public void activate() {
			showChildren(true);
		}

		public void reset() {
			showChildren(false);
		}

		// In a race the finish box is the finish line: the client's car ends its race there, a bot's car gets its place (also after the client's).
		void OnTriggerEnter(Collider col) {
			mgCar car = col.GetComponentInParent<mgCar>();
			if (Game.playMode != PlayMode.Race || !car || !car.player || car.rankWon > 0) {
				return;
			}
			if (car.player.isClient && Game.s.gameState == GameState.Racing) {
				Game.s.startGameState(GameState.FinishRace);
			} else if (car.player.isBot && (Game.s.gameActive || Game.s.gameState == GameState.FinishRace)) {
				car.netcar.rankWonBot(car.player.photonID);
			}
		}

		void showChildren(bool show) {
			foreach (Transform child in transform) {
				child.gameObject.SetActive(show);
			}
		}
	}
}
