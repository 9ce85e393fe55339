using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	// A lobby chat line; its buttons send the moderator commands for it: kick and ban for moderators, delete for
	// them and the sender, block for the others.
	public class MsgBtn : MonoBehaviour {
		public Button btnDelete, btnKick, btnBan, btnBlock;
		[System.NonSerialized] public int id;
		[System.NonSerialized] public string login, nickname, msgText;
		[System.NonSerialized] public bool ban;

		void Start() {
			bool mine = login == phpLogin.formLogin;
			addCmd(btnDelete, "delete", SuperChat.s.isMod || mine);
			addCmd(btnKick, "kick", SuperChat.s.isMod);
			addCmd(btnBan, "ban", SuperChat.s.isMod);
			addCmd(btnBlock, "block", !mine);
		}

		void addCmd(Button btn, string command, bool allowed) {
			if (btn) {
				btn.gameObject.SetActive(allowed);
				btn.onClick.AddListener(() => SuperChat.s.StartCoroutine(SuperChat.s.modCmd(this, command)));
			}
		}
	}
}
