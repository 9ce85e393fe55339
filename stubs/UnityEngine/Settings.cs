// Stand-in for UnityEngine's QualitySettings and RenderSettings: values held, nothing rendered.
namespace UnityEngine {
	public static class QualitySettings {
		static int level = 3;
		public static float shadowDistance { get; set; } = 150f;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
		internal static void Reset() { level = 3; shadowDistance = 150f; }
	}

	public static class RenderSettings {
		public static bool fog { get; set; }
	}
}
