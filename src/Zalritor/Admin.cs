using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	// Chat commands and the debug console.
	public class Admin : MonoBehaviour {
		public static Admin s;
		public GameObject console;
		public Text consoleTxt;

		void Awake() {
			s = this;
		}

		// A chat line starting with "/" is a command, not a message: "/console" shows or hides the console, "/clear" clears it.
		public bool processChatCmd(string txt) {
			if (!txt.StartsWith("/")) {
				return false;
			}
			switch (txt.Substring(1).Trim().ToLower()) {
			case "console": toggleConsole(); break;
			case "clear": clearConsole(); break;
			default: print("Unknown command: " + txt); break;
			}
			return true;
		}

		public void toggleConsole() {
			console.SetActive(!console.activeSelf);
		}

		public void clearConsole() {
			consoleTxt.text = "";
		}
	}
}
