// Stand-in for UnityEngine's Texture and Texture2D: image holders with a size (cursors, sprites); nothing is drawn.
namespace UnityEngine {
	public partial class Texture : Object {
		public int width, height;
	}

	public partial class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
