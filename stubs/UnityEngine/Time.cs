// Stand-in for UnityEngine's Time: simulated game time; each frame lasts fixedDeltaTime (1/60 s), scaled by timeScale.
namespace UnityEngine {
	public static class Time {
		internal static double timeD, fixedD, realD;
		internal static bool inFixed;
		static float frameDelta;
		static int frames;

		public static float time => (float)(inFixed ? fixedD : timeD);
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime { get; set; } = 1 / 60f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup => (float)realD; // simulated too, so runs repeat
		public static int frameCount => frames;

		internal static void BeginFrame() {
			frames++;
			realD += fixedDeltaTime;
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
			timeD = fixedD = realD = 0;
			frameDelta = 0;
			frames = 0;
			inFixed = false;
			fixedDeltaTime = 1 / 60f;
			timeScale = 1f;
		}
	}
}
