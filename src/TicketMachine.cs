/*
 * Declares a ticketing sound, a zone flag and a font, with no behaviour.
 */
using UnityEngine;

public class TicketMachine : MonoBehaviour {
	public AudioClip ticketing;
	private bool inZone;

	public Font font;
}
