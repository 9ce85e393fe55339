/*
 * Checks that Demo(2) brings in ExtraCube while Demo stays the active scene, and that clicking
 * Unload removes it and reports so.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
	public class SceneLoaderTests : DemoTest {
		[Fact]
		public void LoadsTheExtraSceneBesideTheDemoAndUnloadsIt() {
			Demo(2);
			Assert.NotNull(GameObject.Find("ExtraCube"));
			Assert.Equal("Demo", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			UIHost.Click("Unload");
			Host.Run(2);
			Assert.Null(GameObject.Find("ExtraCube"));
			Assert.Contains("extra scene not loaded", UIHost.Texts());
		}
	}
}
