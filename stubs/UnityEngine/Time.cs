// Stand-in for UnityEngine's Time: simulated game time; each frame lasts fixedDeltaTime (1/60 s), scaled by timeScale.
namespace UnityEngine {
	public static class Time {
		internal static double timeD, fixedD, realD, levelD;
		internal static bool inFixed;
		static float frameDelta, realDelta;
		static int frames;

		public static float time => (float)(inFixed ? fixedD : timeD);
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float fixedTime => (float)fixedD;
		public static float fixedDeltaTime { get; set; } = 1 / 60f;
		public static float timeScale { get; set; } = 1f;
		public static float unscaledDeltaTime => realDelta;
		public static float realtimeSinceStartup => (float)realD; // simulated too, so runs repeat
		public static float timeSinceLevelLoad => (float)(timeD - levelD);
		public static int frameCount => frames;

		internal static void BeginFrame() {
			frames++;
			realDelta = fixedDeltaTime;
			realD += realDelta;
			frameDelta = fixedDeltaTime * timeScale;
			timeD += frameDelta;
		}
		// One fixed step for each fixedDeltaTime of game time that has passed (none while timeScale is 0).
		internal static bool BeginFixedStep() {
			if (fixedD + fixedDeltaTime > timeD + 1e-9) return false;
			fixedD += fixedDeltaTime;
			return inFixed = true;
		}
		internal static void Reset() {
			timeD = fixedD = realD = levelD = 0;
			frameDelta = realDelta = 0;
			frames = 0;
			inFixed = false;
			fixedDeltaTime = 1 / 60f;
			timeScale = 1f;
		}
	}
}
