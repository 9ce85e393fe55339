// Stand-in for UnityEngine.UI's Selectable and its controls Button, Slider, Scrollbar, Dropdown and ScrollRect: they hold their values and fire their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : MonoBehaviour, ISelectHandler, IDeselectHandler {
		public bool interactable = true;
		public bool IsInteractable() => interactable;
		public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		// A click reaches onClick only while the button is active, enabled and interactable.
		public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
	}

	public class Slider : Selectable {
		public float minValue, maxValue = 1;
		float v;
		public float value { get => v; set => v = Mathf.Clamp(value, minValue, maxValue); }
	}

	public class Scrollbar : Selectable {
		float v;
		public float value { get => v; set => v = Mathf.Clamp01(value); }
	}

	// Its vertical scrollbar, when it has one, holds the position.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : MonoBehaviour {
		public Scrollbar verticalScrollbar;
		float v = 1;
		public float verticalNormalizedPosition {
			get => verticalScrollbar ? verticalScrollbar.value : v;
			set { v = Mathf.Clamp01(value); if (verticalScrollbar) verticalScrollbar.value = v; }
		}
	}

	public class Dropdown : Selectable {
		[Serializable] public class OptionData {
			public string text;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		int v;
		// Kept within the options; fires onValueChanged when it changes.
		public int value {
			get => v;
			set {
				if (value == v || options.Count == 0) return;
				v = Mathf.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(v);
			}
		}
	}
}
