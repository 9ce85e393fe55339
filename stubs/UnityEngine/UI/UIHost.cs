// Stand-in only (no Unity counterpart): the host's hand on the UI, to click, type and hover as a user would, and to read the shown Texts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public static class UIHost {
		static GameObject hovered;

		// Active scene objects, roots in scene order, each tree depth first.
		static IEnumerable<GameObject> Hierarchy() =>
			Engine.objects.Where(g => !g.destroyed && g.tf.parentTf == null && g.sceneInfo != null).ToList().SelectMany(g => g.Subtree(false));

		static T Named<T>(string name) where T : Component =>
			Hierarchy().Where(g => g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

		// A user click on the first active Button on an object of that name: it is selected, then its click handlers run
		// (onClick fires only if the button is enabled and interactable). False if there is none.
		public static bool Click(string name) {
			var b = Named<Button>(name);
			if (b == null) return false;
			if (b.isActiveAndEnabled && b.IsInteractable()) EventSystem.current?.SetSelectedGameObject(b.gameObject);
			var data = new PointerEventData(EventSystem.current);
			EventSystem.Execute<IPointerClickHandler>(b.gameObject, h => h.OnPointerClick(data));
			return true;
		}

		// Focuses the first active InputField of that name, sets its text (onValueChanged) and ends the edit (onEndEdit).
		// False if there is none or it cannot take focus.
		public static bool Type(string name, string text) {
			var f = Named<InputField>(name);
			if (f == null) return false;
			f.Select();
			f.ActivateInputField();
			if (!f.isFocused) return false;
			f.text = text;
			f.DeactivateInputField();
			return true;
		}

		// Moves the pointer onto g (null: onto nothing): objects it leaves get OnPointerExit and those it enters
		// OnPointerEnter, parents included, as Unity's pointer does.
		public static void Hover(GameObject g) {
			List<GameObject> Chain(GameObject x) { var l = new List<GameObject>(); for (var t = x ? x.tf : null; t != null; t = t.parentTf) l.Add(t.go); return l; }
			var old = Chain(hovered);
			var now = Chain(g);
			var data = new PointerEventData(EventSystem.current);
			hovered = g;
			foreach (var x in old.Except(now)) EventSystem.Execute<IPointerExitHandler>(x, h => h.OnPointerExit(data));
			foreach (var x in now.Except(old)) EventSystem.Execute<IPointerEnterHandler>(x, h => h.OnPointerEnter(data));
		}

		// The text of every active and enabled Text, in hierarchy order.
		public static List<string> Texts() =>
			Hierarchy().SelectMany(g => g.GetComponents<Text>()).Where(t => t.isActiveAndEnabled).Select(t => t.text).ToList();
	}
}
