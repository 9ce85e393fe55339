using UnityEngine;

namespace Zalritor {
	// A shot: flies forward at its speed, deals its damage, blasts where it hits, splashes in water.
	public class mgProjectile : MonoBehaviour {
		public float damage = 10, speed = 200, lifeTime = 3;
		public GameObject blastPrefab, splashPrefab;

		void Start() {
			Destroy(gameObject, lifeTime);
		}

		void Update() {
			transform.Translate(0, 0, speed * Time.deltaTime);
		}

		public void splash() {
			if (splashPrefab) {
				Destroy(Instantiate(splashPrefab, transform.position, Quaternion.identity), 2);
			}
			Destroy(gameObject);
		}
	}
}
