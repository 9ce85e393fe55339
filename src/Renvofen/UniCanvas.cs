using UnityEngine;
using UnityEngine.UI;

namespace Renvofen {
	// The build tool bar: a Text per inventory slot (keys 1-9, 0), the selected slot in brackets.
	public class UniCanvas : MonoBehaviour {
		public Text[] slotTxts;
		UniTool[] tools;
		int selectedSlot;

		public void init() {
			tools = new UniTool[slotTxts.Length];
			redraw();
		}
		public void insertToolIcon(int slot, UniTool tool) {
			tools[slot - 1] = tool;
			redraw();
		}
		public void selectTool(int slot) {
			selectedSlot = slot;
			redraw();
		}
		// Driving: the tool bar is put away.
		public void enterCar() {
			gameObject.SetActive(false);
		}
		void redraw() {
			for (int i = 0; i < slotTxts.Length; i++) {
				string label = tools[i] == null ? "" : (i + 1) % 10 + ":" + tools[i].blockType + (tools[i].blockType == BlockType.blueprint ? " " + tools[i].ID : "");
				slotTxts[i].text = i + 1 == selectedSlot ? "[" + label + "]" : label;
			}
		}
	}
}
