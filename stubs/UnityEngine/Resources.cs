// Stand-in for UnityEngine's Resources: loads the prefabs the host registered by name.
namespace UnityEngine {
	public static class Resources {
		public static Object Load(string path) => Host.GetPrefab(path);
		public static T Load<T>(string path) where T : Object {
			var p = Host.GetPrefab(path);
			return p == null ? null : p as T ?? p.GetComponent(typeof(T)) as T;
		}
	}
}
