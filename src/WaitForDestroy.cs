using UnityEngine;

// Destroys its object once it has lived lifeTime seconds.
public class WaitForDestroy : MonoBehaviour {
	public float lifeTime = 1;

	void Start() {
		Destroy(gameObject, lifeTime);
	}
}
