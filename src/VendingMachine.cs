/*
 * Lets a client player inside the trigger press E for a soda. A sound plays, and 1.5 seconds later
 * the prefab appears at the child SpawnPos with a random tilt. Trigger callbacks track whether
 * that player is inside and which soda pickup has entered most recently.
 */
using UnityEngine;
using Zalritor;

public class VendingMachine : MonoBehaviour {
	public GameObject sodaPrefab;
	public AudioClip vendingMachine;

	bool inZone = false;
	bool spawningSoda = false;
	Collider playerColliderEntered;
	HealthPickup waitForSodaExit;

	void Start() {
		if (!sodaPrefab || !vendingMachine) {
			Debug.Log("Soda machine instance has variables not assigned in the inspector. This soda machine will not work..");
		}
	}

	void Update() {
		// spawningSoda stays true until spawnSoda runs, so extra E presses during the delay do
		// nothing.
		if (spawningSoda)
			return;

		if (inZone)
			if (Input.GetKeyDown(KeyCode.E)) {
				AudioSource.PlayClipAtPoint(vendingMachine, transform.position);
				spawningSoda = true;
				Invoke("spawnSoda", 1.5f);
			}
	}

	void spawnSoda() {
		GameObject newSoda = Instantiate(sodaPrefab);
		// This needs a child named SpawnPos; spot is used without a null check.
		Transform spot = transform.Find("SpawnPos");
		newSoda.transform.position = spot.position;
		newSoda.transform.rotation = spot.rotation;
		newSoda.transform.Rotate(mgExtensions.rnd(Vector3.one,45));

		spawningSoda = false;
	}

	void OnTriggerEnter(Collider other) {
		// While a soda is pending exit, every enter is ignored, including the player's.
		if (waitForSodaExit) 
			return;

		HealthPickup sodaHP = other.transform.root.GetComponent<HealthPickup>();
		if (sodaHP) {
			waitForSodaExit = sodaHP;
			return;
		}

		PlayerEntity P = other.transform.root.GetComponent<PlayerEntity>();
		// Only players whose player is a client trigger the prompt. The exact collider is kept so
		// that the matching exit can be recognized.
		if (P && P.player.isClient) {
			playerColliderEntered = other;
			inZone = true;
			Game.s.informBottom("Press E for a Soda",1.5f);
		}
	}

	void OnTriggerExit(Collider other) {
		// a soda entering will trigger a 'exit' if it re-positions within the machine (which soda always does).
		// does not vend a second soda because spawningSoda will be true
		HealthPickup sodaHP = other.transform.root.GetComponent<HealthPickup>();
		if (sodaHP) {
			// Only the soda being waited on clears the wait. Other pickups fall through to the
			// player check.
			if (sodaHP == waitForSodaExit) {
				waitForSodaExit = null;
				return;
			}
		}

		if (other == playerColliderEntered) {
			inZone = false;
			Game.s.informBottom("", 0);
		}
	}
}
