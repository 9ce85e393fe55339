using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	// The results panel: one row per player from playerResultPrefab, the winner message and the countdown.
	public class ResultsScreen : MonoBehaviour {
		public static ResultsScreen s;
		public GameObject mainPanel, playerResultPrefab;
		public Transform playerResultsParentTF;
		public Text resultsMsgTxt, countdownTxt;

		void Awake() {
			s = this;
		}
	}
}
