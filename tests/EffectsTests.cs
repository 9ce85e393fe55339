/*
 * Tests the example's effect scripts on the Demo scene. Each test loads the scene through
 * DemoTest.Demo, steps frames with Host and finds that scene's objects by name. The expected
 * values treat a frame as a sixtieth of a second, so 30 frames make half a second and 60 make one.
 */
using UnityEngine;
using Xunit;

namespace Tests {
	public class EffectsTests : DemoTest {
		[Fact]
		public void AudioPlayObjectGoesWhenTheClipEnds() {
			Demo();
			Host.Press(KeyCode.P);
			Host.Step();
			Assert.True(Get<AudioSource>("AudioObj").isPlaying);
			Host.Run(60);
			Assert.Null(GameObject.Find("AudioObj"));
		}

		[Fact]
		public void CameraShakesAroundItsStartPosition() {
			Demo();
			for (int i = 0; i < 100; i++) {
				// The camera's local position must stay off its start point (0, 1, -10) on every
				// one of the 100 frames, and never more than 0.7 away from it.
				float d = Vector3.Distance(Camera.main.transform.localPosition, new Vector3(0, 1, -10));
				Assert.InRange(d, 0.0001f, 0.7f);
				Host.Step();
			}
		}

		[Fact]
		public void FireValuesGrowAndFallBackPastTheirTop() {
			Demo();
			ParticleSystem ps = Get<ParticleSystem>("Fire");
			Light light = Get<Light>("Fire");
			Assert.Equal(0.2f, ps.startColor.a, 3);
			Assert.Equal(25f, ps.emissionRate, 1);
			Host.Run(20);
			// 20 frames make a third of a second, so alpha is 0.2 + 0.4/3 ≈ 0.333, intensity is 2
			// × (0.5 + 1/3) ≈ 1.667 and range is 8 × (0.5 + 1/3) ≈ 6.667.
			Assert.Equal(0.2f + 0.4f * 20 / 60, ps.startColor.a, 3);
			Assert.Equal(2f * (0.5f + 20f / 60), light.intensity, 3);
			Assert.Equal(8f * (0.5f + 20f / 60), light.range, 3);
		}

		[Fact]
		public void FireAudioVolumeIsTwiceTheParticleAlpha() {
			Demo(10);
			Assert.Equal(Get<ParticleSystem>("Fire").startColor.a * 2, Get<AudioSource>("Fire").volume, 4);
		}

		[Fact]
		public void QuickStartExplodesItsObject() {
			Demo();
			Assert.Null(GameObject.Find("Crate"));
		}

		[Fact]
		public void FragmentTweensToItsTarget() {
			Demo(10);
			float z = GameObject.Find("Fragment").transform.position.z;
			Assert.InRange(z, 0.1f, 9.9f);
			Host.Run(200);
			Assert.Equal(new Vector3(0, 0, 10), GameObject.Find("Fragment").transform.position);
		}

		[Fact]
		public void RotatorsSpinAtTheirSpeed() {
			Demo();
			foreach (var (name, speed) in new[] { ("Rotator", 90f), ("Swarm", 45f) }) {
				Transform t = GameObject.Find(name).transform;
				float y = t.eulerAngles.y;
				Host.Run(30);
				// 30 frames make half a second, so the turn is 45° for Rotator and 22.5° for
				// Swarm; the modulo wraps a start angle near 360 back into range.
				Assert.Equal((y + speed / 2) % 360, t.eulerAngles.y, 2);
			}
		}

		[Fact]
		public void DisableRendererHidesItsObject() {
			Demo();
			Assert.False(Get<Renderer>("Hidden").enabled);
		}

		[Fact]
		public void FPSDisplayShowsSmoothedFrameTime() {
			Demo(200);
			Assert.Contains("16.7 ms (60 fps)", GUI.Drawn);
		}

		[Fact]
		public void WheelSpinsWithArrowsAndShowsClampedMotion() {
			Demo();
			Host.Hold(KeyCode.UpArrow);
			Host.Run(5);
			Rigidbody rb = Get<Rigidbody>("Wheel");
			Assert.True(rb.angularVelocity.x < -5);
			Host.Run(20);
			Assert.Equal(0.25f, Get<Renderer>("Wheel").material.GetFloat(Shader.PropertyToID("_MotionAmount")));
			Host.Release(KeyCode.UpArrow);
			Host.Hold(KeyCode.DownArrow);
			Host.Run(60);
			Assert.True(rb.angularVelocity.x > 0);
		}
	}
}
