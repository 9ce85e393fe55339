// Stand-in for UnityEngine's Debug: log lines go to standard output; lines are not drawn.
using System;

namespace UnityEngine {
	public static class Debug {
		static string Text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Console.WriteLine(Text(message));
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
		public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
		/// <summary>
		/// Draws nothing; Unity draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
