/*
 * Reads a level number typed into an input field and hands it to MainMenu as the room's maximum
 * level, capped at the player's current level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
namespace Zalritor {
	public class ReqLevelInput : MonoBehaviour
	{
		public void setRoomMaxLevel( InputField inputTxt)
		{
			StartCoroutine (updateRoomMaxLevel (inputTxt));
		}
		IEnumerator updateRoomMaxLevel( InputField inputTxt){
			yield return new WaitForEndOfFrame ();
			int enteredLevel;
			if (!int.TryParse ( inputTxt.textComponent.text, out enteredLevel ))
				yield break;
			if(enteredLevel >= 0) {
				print ( "assign roomMaxLevel="+enteredLevel );
				// Caps at phpLogin.curLevel: entering 50 at level 12 sets 12. Non-numeric or
				// negative input leaves the room setting unchanged.
				if (enteredLevel > phpLogin.curLevel) {
					enteredLevel = phpLogin.curLevel;
				}
				print("adjusted roomMaxLevel="+enteredLevel );
					
				MainMenu.s.setRoomMaxLevel( enteredLevel );
			}
		}
	}
}
