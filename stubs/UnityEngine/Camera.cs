// Stand-in for UnityEngine's Camera: Camera.main and a pinhole ScreenPointToRay; nothing is rendered.
namespace UnityEngine {
	public partial class Camera : Behaviour {
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main {
			get {
				foreach (var o in Engine.Find(typeof(Camera), false)) { var c = (Camera)o; if (c.on && c.go.tag == "MainCamera") return c; }
				return null;
			}
		}

		// From the near plane through the screen point (pixels, origin bottom left), by fieldOfView (vertical) and the screen's aspect.
		public Ray ScreenPointToRay(Vector3 pos) {
			float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((2 * pos.x / Screen.width - 1) * tan * aspect, (2 * pos.y / Screen.height - 1) * tan, 1);
			Transform t = transform;
			return new Ray(t.position + t.rotation * (local * nearClipPlane), t.rotation * local);
		}
	}
}
