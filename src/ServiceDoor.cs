/*
 * Swings a door about its local Y axis when the player is within 3 units and presses E, and shows
 * a bottom-screen prompt while the player is in range. Awake builds the open and closed rotations.
 * Update polls the client's transform each frame and starts the moveDoor coroutine, which eases
 * toward the target and flips doorStatus on arrival.
 */
using UnityEngine;
using System.Collections;
using Zalritor;

public class ServiceDoor : MonoBehaviour {
	public float doorOpenAngle = 90f;
	public float doorClosedAngle;
	private bool doorStatus;
	public float speed = 1f;
	private bool playerInRange;
	public AudioClip openSound;
	public AudioClip closeSound;

	private Quaternion doorOpen = Quaternion.identity;
	private Quaternion doorClosed = Quaternion.identity;
	public Font font;
	private Transform player;

	void Awake()
	{
		// destroy if static
		if (gameObject.isStatic)
		{
			// Destroy removes only this component and takes effect after Awake finishes, so the
			// rotations below are still built.
			Destroy(this);
		}
		
		doorOpen = Quaternion.Euler(0, doorOpenAngle, 0);
		doorClosed = Quaternion.Euler(0, doorClosedAngle, 0);
	}
	
	void Update () {

		if (!Game.s.hasClient)
		{
			return;
		}
		player = Game.s.client.tf;

		// A squared distance under 9 means within 3 units, with no square root needed.
		if ((player.position - this.transform.position).sqrMagnitude < 9f)
		{
			playerInRange = true;
			if (Input.GetKeyDown(KeyCode.E))
			{
				// A press while the door moves replaces that motion, so doorStatus flips once.
				StopAllCoroutines();
				if (doorStatus)
				{
					StartCoroutine(moveDoor(doorClosed));
					if (closeSound != null) 
					{
						AudioSource.PlayClipAtPoint(closeSound, this.transform.position);
					}
				} 
				else 
				{
					StartCoroutine(moveDoor(doorOpen));
					if (openSound != null)
					{
						AudioSource.PlayClipAtPoint(openSound, this.transform.position);
					}
				}
			}
			
		}
		else if (playerInRange)
		{
			// remove message
			Game.s.informBottom("", 0f);
			playerInRange = false;
		}
		if (playerInRange)
		{
			// set message
			string msg = doorStatus ? "Press E to Close" : "Press E to Open";
			
			Game.s.informBottom(msg, 1f);

		}
	}

	IEnumerator moveDoor(Quaternion target)
	{
		while (Quaternion.Angle(transform.localRotation, target) > 0.5f)
		{
			// Each frame moves a deltaTime*speed fraction of the remaining angle, so the door
			// eases in and the 0.5 degree threshold ends the loop.
			transform.localRotation = Quaternion.Slerp(transform.localRotation, target, Time.deltaTime * speed);
			yield return null;
		}
		
		// The flip happens only on arrival, so the prompt shows the previous state while the door
		// moves.
		doorStatus = !doorStatus;	
	}
}
