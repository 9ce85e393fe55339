// Stand-in for UnityEngine.EventSystems: the EventSystem (current, selection), event data and the handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}
	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class EventSystem : MonoBehaviour {
		static readonly List<EventSystem> systems = new List<EventSystem>();
		[NonSerialized] GameObject selected;
		[NonSerialized] bool selecting;

		// The first enabled one.
		public static EventSystem current { get { systems.RemoveAll(s => !s); return systems.Count > 0 ? systems[0] : null; } }
		void OnEnable() => systems.Add(this);
		void OnDisable() => systems.Remove(this);

		// The old selection gets OnDeselect, the new one OnSelect.
		public void SetSelectedGameObject(GameObject selected) {
			if (selecting) { Debug.LogError("SetSelectedGameObject was called while a selection was going on."); return; }
			if (selected == this.selected) return;
			selecting = true;
			var data = new BaseEventData(this);
			Execute<IDeselectHandler>(this.selected, h => h.OnDeselect(data));
			this.selected = selected;
			Execute<ISelectHandler>(selected, h => h.OnSelect(data));
			selecting = false;
		}

		// Calls the handlers of type T among the object's components that are active and enabled; an exception is printed.
		internal static bool Execute<T>(GameObject g, Action<T> call) {
			if (!g) return false;
			bool any = false;
			foreach (var c in g.GetComponents<T>()) {
				if (c is Behaviour b && !b.isActiveAndEnabled) continue;
				any = true;
				try { call(c); } catch (Exception e) { Debug.LogException(e); }
			}
			return any;
		}
	}
}
