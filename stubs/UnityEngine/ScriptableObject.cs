// Stand-in for UnityEngine's ScriptableObject: data assets made with CreateInstance (Awake and OnEnable called).
using System;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) {
			var s = (ScriptableObject)Engine.New(type);
			Serial.FillNulls(s);
			Engine.Message(s, "Awake");
			Engine.Message(s, "OnEnable");
			return s;
		}
	}
}
