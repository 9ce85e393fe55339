using UnityEngine;

namespace Zalritor {
	// Marks the game object whose audio is the game's own (Game.gaudio).
	public class GameAudio : MonoBehaviour {
	}
}
