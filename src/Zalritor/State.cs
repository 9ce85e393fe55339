namespace Zalritor {
	// One recorded moment of a car for the replay (RecPlayer).
	[System.Serializable]
	public class State {
		public int time;
		public mgExtensions.Vec3 pos, rot, vel, angVel, aimPos;
		public float throttle, engineThrottle, steer;
		public bool turboActive;
	}
}
