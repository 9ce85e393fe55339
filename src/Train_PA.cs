/*
 * Colliders entering the trigger hear the announcement, lower the ambient volume to 0.1 and become
 * children of this object so they ride along. Exiting restores both.
 */
using UnityEngine;

public class Train_PA : MonoBehaviour {
	public AudioClip announcement;
	public AudioSource ambient;
	private void OnTriggerEnter(Collider other) {
		ambient.volume = .1f;
		AudioSource.PlayClipAtPoint(announcement,other.transform.position);
		other.transform.SetParent(transform);
	}
	private void OnTriggerExit(Collider other) {
		ambient.volume = 1;
		other.transform.SetParent(null);
	}
}
