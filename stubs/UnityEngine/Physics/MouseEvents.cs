// Stand-in for Unity's mouse messages to colliders: OnMouseEnter/OnMouseExit for the collider under the pointer (a ray from the main camera), OnMouseUp to the one the left button was pressed on; sent before Update.
namespace UnityEngine {
	internal static partial class Engine {
		static GameObject mouseOver, mouseDown;

		static partial void MouseEvents() {
			Camera cam = Camera.main;
			GameObject hit = cam && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit h, cam.farClipPlane) ? h.collider.gameObject : null;
			if (mouseOver != hit) {
				if (mouseOver) Mouse(mouseOver, "OnMouseExit");
				mouseOver = hit;
				if (hit) Mouse(hit, "OnMouseEnter");
			}
			if (Input.GetMouseButtonDown(0)) mouseDown = hit;
			if (Input.GetMouseButtonUp(0) && mouseDown) {
				Mouse(mouseDown, "OnMouseUp");
				mouseDown = null;
			}
		}

		static void Mouse(GameObject g, string message) => Send(g, message, null, SendMessageOptions.DontRequireReceiver, false);
	}
}
