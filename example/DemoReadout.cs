/*
 * Start makes a beep clip and builds the geometry text from objects BuildDemo placed (Terrain,
 * Line, Cluster), so it must run after that scene is built. Update finds the demo's objects by
 * name each frame. GameObject.Find returns only active objects, so Crate, AudioObj and ExtraCube
 * are reported by whether they are found. Fire, Wheel, Fragment, Rotator, Swarm and Hidden must be
 * present, or Update throws.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
	// The Demo scene's readout: each frame it writes what the demo's objects do into its Texts, so `show` prints it.
	// The text filter works on the typed nickname, the geometry utilities on the scene's fixed inputs (once, in
	// Start). Key P plays a one-shot sound through Audio.Play.
	public class DemoReadout : MonoBehaviour {
		public Text filter, geometry, effects, loader;
		public InputField nickname;
		AudioClip beep;

		/// <summary>
		/// Hides Scenes.V so vectors print with up to two decimals.
		/// </summary>
		static string V(Vector3 v) => Scenes.V(v, "0.##");

		void Start() {
			// One second at 44100 Hz, mono, not streamed; no samples are written into it.
			beep = AudioClip.Create("beep", 44100, 1, 44100, false);
			Vector3 a = Vector3.zero, b = new Vector3(1, 2, 0), c = new Vector3(2, 0, 0), d = new Vector3(3, 2, 0);
			Terrain terrain = GameObject.Find("Terrain").GetComponent<Terrain>();
			Bounds flat = new Mesher().createMeshFromTerrain(terrain).GetComponent<MeshFilter>().sharedMesh.bounds;
			// The smallest and largest vertex distance from the origin give the planet's radius
			// range.
			Vector3[] planet = new Mesher().createPlanetFromTerrain(terrain, Vector3.up, Vector3.right, Vector3.forward)
				.GetComponent<MeshFilter>().sharedMesh.vertices;
			var sizes = new List<Sizer> { new Sizer(1, 3.5f), new Sizer(2, 0.25f), new Sizer(3, 1f) };
			// The order comes from Sizer's own comparison, and the printed ids show it.
			sizes.Sort();
			Line line = GameObject.Find("Line").GetComponent<Line>();
			// A fresh instance, so speed and steer print their defaults.
			DriverSettings ds = ScriptableObject.CreateInstance<DriverSettings>();
			List<GameObject> groups = SortByProximity.Sort(GameObject.Find("Cluster").transform, true, 3);
			geometry.text = "bezier " + V(Bezier.GetPoint(a, b, c, 0.5f)) + " d " + V(Bezier.GetFirstDerivative(a, b, c, 0.5f)) +
				" cubic " + V(Bezier.GetPoint(a, b, c, d, 0.5f)) + " d " + V(Bezier.GetFirstDerivative(a, b, c, d, 0.5f)) +
				"\nmesh size " + V(flat.size) + " planet r " + planet.Min(p => p.magnitude).ToString("0.#") + ".." +
				planet.Max(p => p.magnitude).ToString("0.#") +
				"\ntile " + new TilePos(new Vector3(2.5f, 0, 3.5f)) + " == (2, 4) " + (new TilePos(new Vector3(2.5f, 0, 3.5f)) == new TilePos(2, 4)) +
				" sizer order " + string.Join(",", sizes.Select(s => s.id)) +
				" clusters " + string.Join(",", groups.Select(g => g.transform.childCount)) +
				"\nline " + Vector3.Distance(line.p0, line.p1) + " driver speed " + ds.speed + " steer " + ds.steer;
		}

		void Update() {
			// True only on the frame P goes down, so holding it plays once, at volume 0.5.
			if (Input.GetKeyDown(KeyCode.P)) Audio.Play(beep, 0.5f);
			filter.text = "nick " + nickname.text.CleanNickname().VisibleNickname() + "\nchat " + nickname.text.Clean("♥");
			GameObject fire = GameObject.Find("Fire"), wheel = GameObject.Find("Wheel");
			ParticleSystem ps = fire.GetComponent<ParticleSystem>();
			Light light = fire.GetComponent<Light>();
			effects.text = "camera " + V(Camera.main.transform.localPosition) +
				"\nfire alpha " + ps.startColor.a.ToString("0.00") + " emission " + ps.emissionRate.ToString("0.#") +
				" light " + light.intensity.ToString("0.00") + " range " + light.range.ToString("0.#") +
				" volume " + fire.GetComponent<AudioSource>().volume.ToString("0.00") +
				"\ncrate " + (GameObject.Find("Crate") ? "here" : "exploded") +
				" fragment " + V(GameObject.Find("Fragment").transform.position) +
				" rotator " + GameObject.Find("Rotator").transform.eulerAngles.y.ToString("0") +
				" swarm " + GameObject.Find("Swarm").transform.eulerAngles.y.ToString("0") +
				" hidden renderer " + (GameObject.Find("Hidden").GetComponent<Renderer>().enabled ? "on" : "off") +
				"\nfps " + string.Join(" ", GUI.Drawn) +
				" wheel spin " + wheel.GetComponent<Rigidbody>().angularVelocity.x.ToString("0.#") + " motion " +
				wheel.GetComponent<Renderer>().material.GetFloat(Shader.PropertyToID("_MotionAmount")).ToString("0.00") +
				" sound " + (GameObject.Find("AudioObj") ? "playing" : "none");
			// ExtraCube exists only while DemoExtra is loaded additively; the Unload button clears
			// it.
			loader.text = "extra scene " + (GameObject.Find("ExtraCube") ? "loaded" : "not loaded");
		}
	}
}
