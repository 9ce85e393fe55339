/*
 * RegisterDemo ties the scene names to their builders. BuildDemo names each object as DemoReadout
 * finds it with GameObject.Find, so renaming one breaks the readout. The extra scene holds one
 * object, ExtraCube at (0, 0, 5), and the readout reports whether it is there.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Example {
	// "Demo": the effect components on their objects, the SceneLoader with its additive scene "DemoExtra", and a
	// readout (DemoReadout) that shows their values, the text filter on a typed nickname and the geometry utilities
	// on fixed inputs.
	public static partial class Scenes {
		static void RegisterDemo() {
			Host.RegisterScene("Demo", BuildDemo);
			Host.RegisterScene("DemoExtra", () => Obj("ExtraCube", null, new Vector3(0, 0, 5)));
		}

		static void BuildDemo() {
			// The readout prints this camera's local position, which starts at (0, 1, -10).
			MainCamera(new Vector3(0, 1, -10)).gameObject.AddComponent<CameraShake>().shakeAmount = 0.7f;

			GameObject fire = Obj("Fire");
			ParticleSystem ps = fire.AddComponent<ParticleSystem>();
			ps.startColor = new Color(1, 0.5f, 0, 0.4f);
			ps.emissionRate = 50;
			Light light = fire.AddComponent<Light>();
			light.intensity = 2;
			light.range = 8;
			fire.AddComponent<AudioSource>();
			// One helper ties the particle system and the light together, with all four vary flags
			// on; the values set above are where the readout's fire figures start.
			fire.AddComponent<Fire>().particles.Add(new ParticleHelper { particles = ps, light = light, varyAlpha = true,
				varyEmission = true, varyIntensity = true, varyRange = true });
			fire.AddComponent<FireAudio>();

			Obj("Crate").AddComponent<QuickStart>();
			TweenFragment frag = Obj("Fragment").AddComponent<TweenFragment>();
			frag.TargetPos = Obj("FragmentTarget", null, new Vector3(0, 0, 10)).transform;
			frag.LerpTime = 1;
			Obj("Rotator").AddComponent<Rotateobject>().speed = 90;
			Obj("Swarm").AddComponent<SwarmCenter>().speed = 45;
			GameObject hidden = GameObject.CreatePrimitive(PrimitiveType.Cube);
			hidden.name = "Hidden";
			hidden.AddComponent<DisableRenderer>();
			Obj("FPS").AddComponent<FPSDisplay>();
			GameObject wheel = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
			wheel.name = "Wheel";
			// Gravity off keeps the wheel in place; the readout reads its angular velocity on x
			// and the _MotionAmount of this renderer's material.
			wheel.AddComponent<Rigidbody>().useGravity = false;
			ExampleWheelController wc = wheel.AddComponent<ExampleWheelController>();
			wc.acceleration = 2;
			wc.motionVectorRenderer = wheel.GetComponent<Renderer>();
			SceneLoader loader = Obj("SceneLoader").AddComponent<SceneLoader>();
			// The key matches the scene registered as DemoExtra above.
			loader.scene = new AssetReference("DemoExtra");

			// The geometry utilities' inputs: a 200 x 100 terrain with a slope along x, a line, a cluster of objects.
			TerrainData td = new TerrainData { size = new Vector3(200, 50, 100) };
			// 33 by 33 samples, indexed [y, x]. Each row rises from 0 at x 0 to 1 at x 32, scaled
			// by the 50 m height, so column 16 sits at 0.5, which is 25 m.
			float[,] h = new float[33, 33];
			for (int y = 0; y < 33; y++) for (int x = 0; x < 33; x++) h[y, x] = x / 32f;
			td.SetHeights(0, 0, h);
			Obj("Terrain").AddComponent<Terrain>().terrainData = td;
			Line line = Obj("Line").AddComponent<Line>();
			line.p1 = new Vector3(3, 4, 0);
			Transform cluster = Obj("Cluster").transform;
			// Two close pairs and one far item, for SortByProximity to group.
			foreach (float x in new[] { 0f, 1f, 10f, 11f, 30f }) Obj("Item", cluster, new Vector3(x, 0, 0));

			Transform canvas = Obj("Canvas").transform;
			canvas.gameObject.AddComponent<Canvas>();
			Text Label(string name) => Obj(name, canvas).AddComponent<Text>();
			DemoReadout r = canvas.gameObject.AddComponent<DemoReadout>();
			r.filter = Label("Filter");
			r.geometry = Label("Geometry");
			r.effects = Label("Effects");
			r.loader = Label("Loader");
			r.nickname = Obj("Nickname", canvas).AddComponent<InputField>();
			// Unloading DemoExtra removes ExtraCube, so the readout turns to not loaded.
			Obj("Unload", canvas).AddComponent<Button>().onClick.AddListener(loader.UnloadScene);
		}
	}
}
