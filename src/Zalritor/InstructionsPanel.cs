/*
 * Hides an instructions panel by shrinking it to nothing once the countdown begins or the player
 * presses W, S, Left Shift or the left mouse button.
 */
using UnityEngine;

namespace Zalritor {
	public class InstructionsPanel : MonoBehaviour
	{
		private float scaleOut;
		private RectTransform rectTF;
		// Use this for initialization
		void Start ()
		{
			rectTF = GetComponent<RectTransform>();
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Zero means still waiting; any trigger sets the scale to 1 and starts the shrink.
			if (scaleOut == 0)
			{
				if (Game.s.gameState == GameState.Countdown || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.LeftShift) || Input.GetMouseButtonDown(0))
					scaleOut = 1f;
			}
				
			else
			{
				// Shrinks by twice the frame time, so it vanishes in about half a second: 1
				// becomes 0.5 after 0.25 s.
				scaleOut -= Time.deltaTime * 2;
				if (scaleOut > 0)
				{
					rectTF.localScale = new Vector3(scaleOut, scaleOut, scaleOut);

				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
}
