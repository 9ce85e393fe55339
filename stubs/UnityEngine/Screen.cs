// Stand-in for UnityEngine's Screen, Resolution and Cursor: a 1920x1080 window with a fixed list of resolutions; nothing is shown.
namespace UnityEngine {
	public struct Resolution {
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen {
		static readonly Resolution[] list = {
			R(1024, 768), R(1280, 720), R(1280, 1024), R(1366, 768), R(1600, 900), R(1920, 1080), R(2560, 1440)
		};
		static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions => (Resolution[])list.Clone();
		/// <summary>
		/// Width and height change at once in this stub, while Unity applies a resolution switch
		/// only when the current frame has finished.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		internal static void Reset() => SetResolution(1920, 1080, false);
	}

	public enum CursorLockMode { None, Locked, Confined }
	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor {
		internal static Texture2D texture;
		internal static Vector2 hotspot;
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
		internal static void Reset() { lockState = CursorLockMode.None; visible = true; texture = null; hotspot = Vector2.zero; }
	}
}
