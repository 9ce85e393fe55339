// Stand-in for UnityEngine's Component and Behaviour: what is attached to a GameObject, and the enabled switch.
using System;

namespace UnityEngine {
	public partial class Component : Object {
		internal GameObject go;

		// A destroyed script's gameObject throws, as in Unity (scripts only: a Transform replaced by a RectTransform still leads to its object).
		public GameObject gameObject => destroyed && this is MonoBehaviour ? throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed") : go;
		public Transform transform => go?.tf;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.tag == tag;

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
		public Component GetComponentInParent(Type type, bool includeInactive = false) => go.GetComponentInParent(type, includeInactive);

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, parameter, options);

		// Hooks for other stand-ins: called once the component is on its GameObject (fields set), and when it is destroyed.
		internal virtual void Attached() { }
		internal virtual void Detached() { }
	}

	public partial class Behaviour : Component {
		internal bool on = true;

		public bool enabled {
			get => on;
			set { if (on == value) return; on = value; Engine.Refresh(this); }
		}
		public bool isActiveAndEnabled => this is MonoBehaviour m ? m.live : on && go.activeInHierarchy;
	}

	// Unity's exception for a destroyed object that is used.
	public class MissingReferenceException : Exception {
		public MissingReferenceException(string message) : base(message) { }
	}
}
