using UnityEngine;

// Destroys its object lifeTime seconds after it starts, e.g. a one-shot sound's object once the clip has played.
public class WaitForDestroy : MonoBehaviour {
	public float lifeTime;

	void Start() {
		Destroy(gameObject, lifeTime);
	}
}
