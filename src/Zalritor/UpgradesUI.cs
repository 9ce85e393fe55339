/*
 * Shows and changes a car's per-stat upgrade levels, paid for with phpLogin.curMotorBucks.
 * updateView reads each stat's level through phpLogin.getUpgradePref and fills the matching child
 * of the dots, costs and plus/minus panels by index, so each panel needs at least
 * Game.totalUpgrades children in stat order. change, called from UpgradeBtn, refunds or buys one
 * level, writes it to PlayerPrefs and redraws the view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	public class UpgradesUI : MonoBehaviour {
		public AudioClip upgradeSnd;
		[SerializeField] Text totalBucks;
		[SerializeField] Sprite[] dotsImgs;
		[SerializeField] GameObject plusMinusPanel;
		[SerializeField] GameObject costsPanel;
		[SerializeField] GameObject dotsPanel;
		public static UpgradesUI s;

		void Awake(){
			s = this;
		}

		// Use this for initialization
		void Start ()
		{
			Invoke ("updateView",0);
		}

		public void updateView(){
			totalBucks.text = "$"+phpLogin.curMotorBucks.Commas();
			int[] curLegit = new int[Game.totalUpgrades];
		
			for (int i = 1; i <= Game.totalUpgrades; i++) {
				
				curLegit [i-1] = phpLogin.getUpgradePref (Game.chosenCarNum, i);


			}
			for (int i = 1; i <= Game.totalUpgrades; i++) {
				int cur = curLegit [i - 1];
				// The level indexes dotsImgs directly, so it needs one sprite for each level from
				// 0 up to the maximum.
				dotsPanel.transform.GetChild (i - 1).GetComponent<Image> ().sprite = dotsImgs [cur];
				int cost = Game.costForUpgrade (cur);
				string costTxt = "$" + cost;
				if (cur >= GameData.s.settings.maxUpgradeLevelPerStat)
					costTxt = "Maxed";
					
				costsPanel.transform.GetChild (i - 1).GetComponent<Text> ().text = costTxt;
				// The first child shows only when there is a level to remove; the second only when
				// the next level is affordable and below the maximum.
				plusMinusPanel.transform.GetChild (i - 1).transform.GetChild (0).gameObject.SetActive (cur > 0);
				plusMinusPanel.transform.GetChild (i - 1).transform.GetChild (1).gameObject.SetActive (phpLogin.curMotorBucks >= cost && cur < GameData.s.settings.maxUpgradeLevelPerStat);
			}
		}

		public void change(Button btn,int index){
			// Turns the zero-based sibling index into the 1-based stat number used by the
			// getUpgradePref loop and the pref key.
			index++;

			bool isMinus = false, isPlus = false;
			// The direction comes from the button's name: a name containing "minus" removes a
			// level, one containing "plus" adds one.
			if (btn) {
				isMinus = btn.name.ToLower ().Contains ("minus");
				isPlus = btn.name.ToLower ().Contains ("plus");
			}
			
			int[] curLegit = new int[Game.totalUpgrades];

			for (int i = 1; i <= Game.totalUpgrades; i++) {
			
				curLegit [i-1] = phpLogin.getUpgradePref (Game.chosenCarNum, i);
			}

			string prefName = phpLogin.formLogin + "." + Game.chosenCarNum + "." + index;
			int cur = curLegit [index - 1]; 

			int cost = Game.costForUpgrade (cur);
			int lastCost = 0;
			// Removing refunds what the previous level cost: at level 3, lastCost is
			// costForUpgrade(2), the price paid to go from 2 to 3.
			if (cur > 0)
				lastCost = Game.costForUpgrade (cur - 1);
			
			
			if (cur > 0 && isMinus) {
				PlayerPrefs.SetInt (prefName, cur - 1);
				phpLogin.curMotorBucks += lastCost;
				if (upgradeSnd != null)
					AudioSource.PlayClipAtPoint (upgradeSnd, Camera.main.transform.position);
			}
			// This check also runs after a minus but does nothing then, since isPlus is false; cur
			// still holds the level read before any refund.
			if (phpLogin.curMotorBucks >= cost && cur < GameData.s.settings.maxUpgradeLevelPerStat) {
				if (isPlus) {
					PlayerPrefs.SetInt (prefName, cur + 1);
					phpLogin.curMotorBucks -= cost;
					if (upgradeSnd != null)
						AudioSource.PlayClipAtPoint (upgradeSnd, Camera.main.transform.position);
				}
			}
			updateView ();
		}
	}
}
