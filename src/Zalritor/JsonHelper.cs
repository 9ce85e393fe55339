using UnityEngine;

namespace Zalritor {
	// JsonUtility for a top-level array, sent wrapped as {"Items":[...]}.
	public static class JsonHelper {
		[System.Serializable]
		class Wrapper<T> {
			public T[] Items;
		}

		public static T[] FromJson<T>(string json) {
			return JsonUtility.FromJson<Wrapper<T>>(json).Items;
		}
	}
}
