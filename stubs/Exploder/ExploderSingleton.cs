// Stand-in for the Exploder asset: exploding an object removes it (no fragments are made).
namespace Exploder {
	public class ExploderObject {
		public void ExplodeObject(UnityEngine.GameObject obj) {
			UnityEngine.Object.Destroy(obj);
		}
	}
}

namespace Exploder.Utils {
	public static class ExploderSingleton {
		public static ExploderObject ExploderInstance { get; } = new ExploderObject();
	}
}
