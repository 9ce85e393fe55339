// Stand-in for UnityEngine.UI's Graphic, Text and Image: they hold what they would show.
namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		string t = "";
		public string text { get => t; set => t = value ?? ""; }
	}

	public class Image : Graphic {
		public Sprite sprite;
	}
}
