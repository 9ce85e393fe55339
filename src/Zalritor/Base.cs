/*
 * On Awake each base caches its transform and puts itself in the static red or blue slot.
 */
using UnityEngine;

namespace Zalritor {
	// A team's base: where its players spawn.
	public class Base : MonoBehaviour {
		public static Base red, blue;
		public TeamName teamName;
		public Transform spawnTF;
		[System.NonSerialized] public Transform tf;

		public Vector3 pos { get { return tf.position; } }

		void Awake() {
			tf = transform;
			if (!spawnTF) {
				spawnTF = tf;
			}
			// Any team other than Red takes the blue slot, and a later base replaces an earlier
			// one.
			if (teamName == TeamName.Red) {
				red = this;
			} else {
				blue = this;
			}
		}
	}
}
