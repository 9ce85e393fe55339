// Stand-in for UnityEngine.UI's InputField: text (cut to characterLimit, shown by textComponent), focus, onValueChanged and onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class InputField : Selectable {
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public Text textComponent;
		public int characterLimit;
		string t = "";
		[NonSerialized] bool focused;

		public string text {
			get => t;
			set {
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (value == t) return;
				t = value;
				if (textComponent) textComponent.text = t;
				onValueChanged.Invoke(t);
			}
		}

		public bool isFocused => focused;
		/// <summary>
		/// In this stub, ActivateInputField gives focus at once. Unity's ActivateInputField only
		/// asks for focus, and isFocused turns true on a later frame.
		/// </summary>
		public void ActivateInputField() { if (isActiveAndEnabled && IsInteractable()) focused = true; }
		// Ends the edit: onEndEdit gets the text.
		public void DeactivateInputField() {
			if (!focused) return;
			focused = false;
			onEndEdit.Invoke(t);
		}
		public override void OnSelect(BaseEventData eventData) => ActivateInputField();
		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
		void OnDisable() => DeactivateInputField();
	}
}
