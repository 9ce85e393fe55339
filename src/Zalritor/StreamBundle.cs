using UnityEngine;

namespace Zalritor {
	// Objects streamed in for a map, kept apart from the scene; killed when the room is left.
	public class StreamBundle : MonoBehaviour {
		public void kill() {
			Destroy(gameObject);
		}
	}
}
