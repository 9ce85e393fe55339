/*
 * Garage screen controller that registers itself as both GarageUI.s and SplashUI.s in Awake, and
 * returns the player to the Lobby scene on request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace Zalritor {
	public class GarageUI : SplashUI
	{
		
		public static GarageUI s;
		[Header("GarageUI")]
		public GameObject upgradesPanel;

		void Awake(){
			SplashUI.s = s = this;
			
		}
		void Start ()
		{
			
		}


		void Update()
		{
			
		}


		public void exitToLobby()
		{
			// Stops this object's coroutines and records the action before the scene changes.
			StopAllCoroutines();
			PlayerActionTracking.s.AddAction(PlayerActionTracking.ActionType.ClickedReturnToLobbyFromGarage);
			SceneManager.LoadScene("Lobby");
		}
		
	}
}
