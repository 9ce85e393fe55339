// Stand-in for UnityEngine's Sprite, Font, TextAsset and TextMesh: they hold their values; nothing is drawn.
namespace UnityEngine {
	public sealed class Sprite : Object {
		Sprite() { }
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class Font : Object { }

	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	// Gets a MeshRenderer, with a font material when it has none, as Unity gives it.
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component {
		public string text { get; set; } = "";

		internal override void Attached() {
			var r = go.GetComponent<MeshRenderer>();
			if (r != null && r.sharedMaterial == null) r.sharedMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" };
		}
	}
}
