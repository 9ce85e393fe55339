// Stand-in for UnityEngine's RectTransform and Canvas: UI objects get a RectTransform; nothing is laid out or drawn.
namespace UnityEngine {
	public sealed class RectTransform : Transform { }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour {
		public static void ForceUpdateCanvases() { } // no layout to bring up to date
	}
}
