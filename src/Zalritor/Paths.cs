using UnityEngine;

namespace Zalritor {
	// The map's paths object (Game.paths).
	public class Paths : MonoBehaviour {
	}
}
