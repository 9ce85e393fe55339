using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

// Debug helpers: logging, lines and boxes drawn for a while, and a stopwatch.
public static class db {
	static Stopwatch bench = new Stopwatch();

	public static void log(string msg) { Debug.Log(msg); }
	public static void p(string msg) { Debug.Log(msg); }
	public static void warn(string msg) { Debug.LogWarning(msg); }

	public static void line(Vector3 from, Vector3 to, float dur) {
		Debug.DrawLine(from, to, Color.white, dur);
	}

	// One line per id: the line of a followed object is drawn anew each call.
	public static void lineFollow(int id, Vector3 from, Vector3 to, float dur) {
		Debug.DrawLine(from, to, Color.HSVToRGB((id * 0.13f) % 1f, 1, 1), dur);
	}

	public static void cube(Vector3 center, Color clr, float size) {
		Vector3 h = Vector3.one * size / 2;
		for (int i = 0; i < 8; i++) {
			Vector3 a = center + Vector3.Scale(h, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
			for (int bit = 1; bit < 8; bit <<= 1) {
				if ((i & bit) == 0) {
					int j = i | bit;
					Debug.DrawLine(a, center + Vector3.Scale(h, new Vector3((j & 1) * 2 - 1, (j & 2) - 1, (j & 4) / 2 - 1)), clr, 1);
				}
			}
		}
	}

	public static void benchStart() { bench.Restart(); }
	public static void benchStop() {
		bench.Stop();
		Debug.Log("bench: " + bench.Elapsed.TotalMilliseconds.ToString("0.00") + " ms");
	}
}
