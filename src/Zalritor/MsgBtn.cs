using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	// A lobby chat line; its buttons send the moderator commands for it.
	public class MsgBtn : MonoBehaviour {
		public Button btnDelete, btnKick, btnBan, btnBlock;
		[System.NonSerialized] public int id;
		[System.NonSerialized] public string login, nickname, msgText;
		[System.NonSerialized] public bool ban;

		void Start() {
			addCmd(btnDelete, "delete");
			addCmd(btnKick, "kick");
			addCmd(btnBan, "ban");
			addCmd(btnBlock, "block");
		}

		void addCmd(Button btn, string command) {
			if (btn) {
				btn.onClick.AddListener(() => SuperChat.s.StartCoroutine(SuperChat.s.modCmd(this, command)));
			}
		}
	}
}
