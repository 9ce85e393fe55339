using UnityEngine;

namespace Zalritor {
	// A round world: the radius of its water and the friction it gives players.
	public class mgPlanet : MonoBehaviour {
		public float waterRadius;
		public float playerFrict = 1;
	}
}
