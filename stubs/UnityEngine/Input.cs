// Stand-in for UnityEngine's Input: key, mouse and axis state that the host sets; a press is "down" for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mouse, mouseMove;
		internal static Vector2 scroll;
		internal static string typed = "";
		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>();

		static Input() {
			for (int i = 0; i < 26; i++) names[((char)('a' + i)).ToString()] = KeyCode.A + i;
			for (int i = 0; i < 10; i++) { names[i.ToString()] = KeyCode.Alpha0 + i; names["[" + i + "]"] = KeyCode.Keypad0 + i; }
			for (int i = 1; i <= 15; i++) names["f" + i] = KeyCode.F1 + i - 1;
			for (int i = 0; i <= 6; i++) names["mouse " + i] = KeyCode.Mouse0 + i;
			foreach (var p in ("space Space|return Return|enter KeypadEnter|escape Escape|tab Tab|backspace Backspace|delete Delete|insert Insert|home Home|end End|page up PageUp|page down PageDown|"
				+ "up UpArrow|down DownArrow|left LeftArrow|right RightArrow|left shift LeftShift|right shift RightShift|left ctrl LeftControl|right ctrl RightControl|"
				+ "left alt LeftAlt|right alt RightAlt|caps lock CapsLock|` BackQuote|- Minus|= Equals|[ LeftBracket|] RightBracket|\\ Backslash|; Semicolon|' Quote|, Comma|. Period|/ Slash").Split('|')) {
				int s = p.LastIndexOf(' ');
				names[p.Substring(0, s)] = Enum.Parse<KeyCode>(p.Substring(s + 1));
			}
		}

		// Unity's key names ("a", "left shift", "return", "[1]"...).
		internal static KeyCode Key(string name) =>
			names.TryGetValue(name, out var k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKey(string name) => held.Contains(Key(name));
		public static bool GetKeyDown(string name) => down.Contains(Key(name));
		public static bool GetKeyUp(string name) => up.Contains(Key(name));
		public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
		public static bool anyKey => held.Count > 0;
		// A locked cursor stays at the screen's centre; its moves still come as the mouse axes.
		public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0) : mouse;
		public static Vector2 mouseScrollDelta => scroll;

		// Set by the host, or: Horizontal/Vertical from the arrows and WASD, mouse axes from this frame's movement.
		public static float GetAxisRaw(string axisName) {
			if (axes.TryGetValue(axisName, out var v)) return v;
			switch (axisName) {
				case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
				case "Mouse X": return mouseMove.x * 0.1f;
				case "Mouse Y": return mouseMove.y * 0.1f;
				case "Mouse ScrollWheel": return scroll.y * 0.1f;
				default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			}
		}
		/// <summary>
		/// This returns the raw value with no smoothing, unlike Unity, where GetAxis moves toward
		/// the input over time by the axis' sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		static float Pair(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1 : 0;

		internal static void Press(KeyCode k, bool releaseAfterFrame) {
			if (held.Add(k)) down.Add(k);
			if (releaseAfterFrame) releaseNext.Add(k);
		}
		internal static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }

		internal static void EndFrame() {
			down.Clear(); up.Clear();
			foreach (var k in releaseNext) Release(k);
			releaseNext.Clear();
			scroll = Vector2.zero; mouseMove = Vector3.zero; typed = "";
		}
		internal static void Reset() {
			held.Clear(); down.Clear(); up.Clear(); releaseNext.Clear(); axes.Clear();
			mouse = mouseMove = Vector3.zero; scroll = Vector2.zero; typed = "";
		}
	}
}
