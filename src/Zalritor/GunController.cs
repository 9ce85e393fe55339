using UnityEngine;

namespace Zalritor {
	// The gun in hand and the projectile it fires.
	public class GunController : MonoBehaviour {
		public mgProjectile projectile;
	}
}
