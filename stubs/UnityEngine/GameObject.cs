// Stand-in for UnityEngine's GameObject: components, active state, tag, layer, scene, lookups and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public sealed partial class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tf;
		internal SceneInfo sceneInfo; // read on root objects; null for a prefab asset
		internal bool active = true;

		// Other stand-ins add renderers and colliders to primitives through this.
		internal static event Action<GameObject, PrimitiveType> PrimitiveCreated;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			tf = new Transform { go = this };
			components.Add(tf);
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name) {
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => tf;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when a tag not defined
		/// in the tag manager is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, whereas Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public Scene scene => new Scene { info = tf.root.go.sceneInfo };
		public bool CompareTag(string tag) => this.tag == tag;

		public bool activeSelf => active;
		public bool activeInHierarchy {
			get { for (var t = tf; t != null; t = t.parentTf) if (!t.go.active) return false; return true; }
		}
		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
		public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
		public Component GetComponentInParent(Type type, bool includeInactive = false) {
			for (var t = tf; t != null; t = t.parentTf)
				if (includeInactive || t.go.activeInHierarchy) { var c = t.go.GetComponent(type); if (c != null) return c; }
			return null;
		}

		// Self first, then children depth first; inactive objects (and what is under them) only if asked.
		internal IEnumerable<GameObject> Subtree(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			var stack = new Stack<Transform>();
			stack.Push(tf);
			while (stack.Count > 0) {
				var t = stack.Pop();
				if (!includeInactive && !t.go.active) continue;
				yield return t.go;
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			Engine.Send(this, methodName, value, options, false);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			Engine.Send(this, methodName, parameter, options, true);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		// Active objects only; "a/b" matches an object b whose parent is a ("/a/b": a is a root).
		public static GameObject Find(string name) {
			string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			foreach (GameObject g in Engine.Find(typeof(GameObject), false)) {
				if (g.name != parts[parts.Length - 1]) continue;
				var t = g.tf;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentTf; ok = t != null && t.go.name == parts[i]; }
				if (ok && (!name.StartsWith("/") || t.parentTf == null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// An undefined tag gives an empty array in this stub, unlike Unity, which throws for a tag
		/// not in the tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.Find(typeof(GameObject), false).Cast<GameObject>().Where(g => g.tag == tag).ToArray();

		public static GameObject CreatePrimitive(PrimitiveType type) {
			var g = new GameObject(type.ToString());
			// The object has only its Transform unless a PrimitiveCreated handler adds more,
			// whereas Unity's primitive comes with a mesh filter, a renderer and a collider.
			PrimitiveCreated?.Invoke(g, type);
			return g;
		}

		// Gives the object a Transform of another type (RectTransform), keeping its place in the hierarchy.
		internal Component ReplaceTransform(Type type) {
			if (type.IsInstanceOfType(tf)) return tf;
			var n = (Transform)Activator.CreateInstance(type, true);
			tf.MoveTo(n);
			n.go = this;
			components[0] = n;
			tf.destroyed = true;
			tf = n;
			n.Attached();
			return n;
		}
	}
}
