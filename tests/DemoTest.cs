using UnityEngine;

namespace Tests {
	// Tests on the example's "Demo" scene: it holds the effect components, the SceneLoader and a readout.
	public abstract class DemoTest : GameTest {
		protected void Demo(int frames = 1) {
			Host.LoadScene("Demo");
			Host.Run(frames);
		}

		protected static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	}
}
