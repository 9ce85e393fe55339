// Stand-in for the uSky asset's time manager: it holds the time of day in hours.
namespace uSky {
	public class uSkyTimeManager : UnityEngine.MonoBehaviour {
		public static uSkyTimeManager s;
		public float Timeline = 12;

		void Awake() { s = this; }

		public float getTime() { return Timeline; }
		public void setTime(float time) { Timeline = time; }
	}
}
