using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Zalritor {
	// The pause menu's report page: one row per other player, to report it as cheating or have its car analyzed.
	public class ReportPanel : MonoBehaviour {
		[System.NonSerialized] public UnityEvent OnClose = new UnityEvent();
		public GameObject panel, rowPrefab;
		public Transform rowsTF;
		public Button btnClose;

		void Awake() {
			btnClose.onClick.AddListener(() => OnClose.Invoke());
		}

		public void showMainPanel() {
			rowsTF.DestroyChildren();
			foreach (Player p in Game.s.getOtherHumanPlayers()) {
				GameObject row = Instantiate(rowPrefab, rowsTF);
				row.name = p.nickname;
				row.transform.Find("Name").GetComponent<Text>().text = p.nickname;
				HackOff hackOff = p.GetComponent<HackOff>();
				row.transform.Find("Report").GetComponent<Button>().onClick.AddListener(() => { hackOff.sendReport("cheating"); OnClose.Invoke(); });
				row.transform.Find("Analyze").GetComponent<Button>().onClick.AddListener(() => { hackOff.analyze(); OnClose.Invoke(); });
			}
		}
	}
}
