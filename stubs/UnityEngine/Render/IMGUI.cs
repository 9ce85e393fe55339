// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle): nothing is drawn or laid out; each OnGUI pass records the texts it shows, and a host can click a button by its text.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState {
		public Color textColor { get; set; }
	}

	public class GUIStyle {
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUILayoutOption {
		internal readonly float width;
		internal GUILayoutOption(float width) { this.width = width; }
	}

	public static class GUI {
		static readonly List<string> drawn = new List<string>();
		static string click, clicking;
		static int occurrence, seen;

		// Stand-in only: the texts of the labels, boxes and buttons of the last OnGUI pass, in order.
		public static IReadOnlyList<string> Drawn => drawn;
		// Stand-in only: in the next OnGUI pass the button with this text (the given occurrence of it, from 0) returns true, once.
		public static void Click(string text, int occurrence = 0) { click = text; GUI.occurrence = occurrence; }

		public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);

		internal static bool Button(string text) {
			drawn.Add(text);
			if (text != clicking || seen++ != occurrence) return false;
			clicking = null;
			return true;
		}
		internal static void BeginPass() { drawn.Clear(); clicking = click; click = null; seen = 0; }
		internal static void Reset() { drawn.Clear(); click = clicking = null; }
	}

	public static class GUILayout {
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(text);
		public static void Box(string text, params GUILayoutOption[] options) => GUI.Label(default, text, null);
		public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
	}
}
