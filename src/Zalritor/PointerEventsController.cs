using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zalritor {
	public class PointerEventsController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

		Selectable btn;
		// Use this for initialization
		void Start () {
			btn = GetComponent<Selectable>();
		}

		public void OnPointerEnter(PointerEventData eventData) {
			// Objects without a Selectable still set the hover cursor; disabled controls leave it
			// alone.
			if (btn == null || btn.IsInteractable()) {
				Game.setCursorHover (true);
			}
		}

		public void OnPointerExit(PointerEventData eventData) {
			// Reset even when the control has become disabled while hovered (e.g. once clicked).
			Game.setCursorHover (false);
		}
	}
}
