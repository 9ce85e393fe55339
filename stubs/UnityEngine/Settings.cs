// Stand-in for UnityEngine's QualitySettings and RenderSettings: values held, nothing rendered.
namespace UnityEngine {
	public static class QualitySettings {
		public static float shadowDistance { get; set; } = 150f;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
		internal static void Reset() { shadowDistance = 150f; }
	}

	public static class RenderSettings {
		public static bool fog { get; set; }
	}
}
