using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	// The HUD of a round: clock, messages, team stats, health bar and the team choice.
	public class CanvasGame : MonoBehaviour {
		public static CanvasGame s;
		public GameObject centeredReticle, panelMoreGames, carDash, panelTeamInfo, healthBar, panelChooseTeam;
		public Text txtClock, tInfoCenter, tXPmsg, txtTeamRed, txtTeamBlue;
		public Button btnTeamRed, btnTeamBlue;

		void Awake() {
			s = this;
		}

		// The local player has spawned.
		public void init() {
			panelChooseTeam.SetActive(false);
			tInfoCenter.text = "";
			updateStats();
		}

		public void showPanelTeamInfo(bool show) {
			panelTeamInfo.SetActive(show);
		}

		public void showHealthBar(bool show) {
			healthBar.SetActive(show);
		}

		public virtual void updateStats() {
			Game g = Game.s;
			txtTeamRed.text = statsTxt(g.teamRedKills, g.teamRedFlags, g.teamRedGoals);
			txtTeamBlue.text = statsTxt(g.teamBlueKills, g.teamBlueFlags, g.teamBlueGoals);
		}

		string statsTxt(int kills, int flags, int goals) {
			if (GameData.s.settings.isSoccarGame) {
				return "Goals: " + goals;
			}
			return "Kills: " + kills + (Game.arenaMode == ArenaMode.CaptureTheFlag ? "  Flags: " + flags : "");
		}

		// A click on Red or Blue hides the panel and calls onChosen("red" or "blue").
		public void showChooseTeam(Action<string> onChosen) {
			panelChooseTeam.SetActive(true);
			btnTeamRed.onClick.RemoveAllListeners();
			btnTeamBlue.onClick.RemoveAllListeners();
			btnTeamRed.onClick.AddListener(() => { panelChooseTeam.SetActive(false); onChosen("red"); });
			btnTeamBlue.onClick.AddListener(() => { panelChooseTeam.SetActive(false); onChosen("blue"); });
		}

		public void userPressedEsc() {
			Game.s.setCursor(true);
		}
	}
}
