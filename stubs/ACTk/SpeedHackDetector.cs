// Stand-in for Anti-Cheat Toolkit's speed-hack detector: it never detects; it keeps the callback it was given.
using System;

namespace CodeStage.AntiCheat.Detectors {
	public static class SpeedHackDetector {
		public static Action Callback { get; private set; }
		public static bool IsRunning { get; private set; }

		public static void StartDetection(Action detectionCallback) {
			Callback = detectionCallback;
			IsRunning = true;
		}

		public static void StopDetection() {
			IsRunning = false;
		}
	}
}
