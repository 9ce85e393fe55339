/*
 * Stores a target amt units toward negative z from the current world position; nothing here moves
 * the door.
 */
using UnityEngine;

public class LeftDoor : MonoBehaviour {

	[HideInInspector]
	public Vector3 targetValue;

	public void SetDoorVector(float amt)
	{
		targetValue = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - amt);
	}
}
