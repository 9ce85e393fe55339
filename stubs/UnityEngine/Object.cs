// Stand-in for UnityEngine's Object: name, instance id, null once destroyed, Instantiate, Destroy and scene-wide lookups.
using System;
using System.Linq;

namespace UnityEngine {
	public partial class Object {
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }
		public int GetInstanceID() => id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

		internal Object CloneRaw() {
			var c = (Object)MemberwiseClone();
			c.id = ++lastId;
			return c;
		}

		// A GameObject is cloned with its children and components; a component's GameObject is cloned and the clone's matching component returned.
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, position, rotation);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, default);

		// Happens at the end of the frame (after t seconds of game time).
		public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
		public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);

		// Active objects of loaded scenes only (not prefabs), unless inactive ones are asked for too.
		public static Object FindObjectOfType(Type type) => Engine.Find(type, false).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).Cast<T>().ToArray();
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.Find(typeof(T), includeInactive).Cast<T>().ToArray();
	}
}
