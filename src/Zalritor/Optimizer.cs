using UnityEngine;
using UnityEngine.Events;

namespace Zalritor {
	// Sets the map's graphics for the quality level; the graphics panel applies its choices after it has run.
	public class Optimizer : MonoBehaviour {
		public static Optimizer s;
		public UnityEvent OnOptimizerStarted = new UnityEvent();
		public float[] shadowDistances = { 0, 20, 40, 80, 120, 160 };
		public Terrain t;
		public float maxDetailObjectDensity = 1;
		public GameObject advancedWater, simpleWater;

		void Awake() {
			s = this;
		}

		public void startOptimizer() {
			int level = Mathf.Clamp(Game.qualityLevel, 0, shadowDistances.Length - 1);
			QualitySettings.shadowDistance = shadowDistances[level];
			if (t) {
				t.detailObjectDensity = maxDetailObjectDensity * level / (shadowDistances.Length - 1);
			}
			OnOptimizerStarted.Invoke();
		}

		public void enableRefProbes(bool enable) {
			foreach (ReflectionProbe probe in FindObjectsOfType<ReflectionProbe>()) {
				probe.enabled = enable;
			}
		}
	}
}
