/*
 * Start runs once: it calls SetDoorVector(1) on both doors before reading their targetValue, then
 * fills the data Text. Update looks every object up again each frame with FindObjectOfType and
 * FindObjectsOfType, so props added or removed at run time show at once. Two pieces of state carry
 * over between frames: the set of every soda ever seen, and each pedestrian's last position, from
 * which walked grows. Update needs a ServiceDoor, a Train_PA and a main camera in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;
using static Example.Scenes;

namespace Example {
	// The City scene's readout: each frame it writes what the props and people do into its Texts, so `show` prints it.
	// The data holders are shown once, in Start (the carriage's doors get their vector for a 1 m slide).
	public class CityReadout : MonoBehaviour {
		public Text door, soda, train, people, agents, data;
		/// <summary>
		/// Every HealthPickup ever seen; a destroyed one stays in the set but tests false, so
		/// Count(h =&gt; !h) gives the ones taken.
		/// </summary>
		readonly HashSet<HealthPickup> sodas = new HashSet<HealthPickup>();
		readonly Dictionary<Pedestrian, Vector3> last = new Dictionary<Pedestrian, Vector3>();
		/// <summary>
		/// Metres moved by all pedestrians together since each was first seen; it is never reset.
		/// </summary>
		float walked;

		void Start() {
			LeftDoor left = FindObjectOfType<LeftDoor>();
			RightDoor right = FindObjectOfType<RightDoor>();
			left.SetDoorVector(1);
			right.SetDoorVector(1);
			TicketMachine tm = FindObjectOfType<TicketMachine>();
			TerrainRand tr = FindObjectOfType<TerrainRand>();
			data.text = "carriage doors slide to " + V(left.targetValue) + " and " + V(right.targetValue) +
				"\nticket machine sound " + tm.ticketing.name + " (" + tm.ticketing.length + " s); trees " + tr.count + " x " + tr.prefab.name +
				" turned up to " + tr.randomRotationX + "/" + tr.randomRotationY + "/" + tr.randomRotationZ + " deg";
		}

		void Update() {
			Transform d = FindObjectOfType<ServiceDoor>().transform;
			GameObject prompt = GameObject.FindWithTag("informTxt");
			door.text = "door at " + d.localEulerAngles.y.ToString("0") + " deg; prompt: " + (prompt ? prompt.GetComponent<TextMesh>().text : "none") +
				"; sounds: " + string.Join(", ", FindObjectsOfType<AudioSource>().Where(a => a.name == "One shot audio" && a.isPlaying).Select(a => a.clip.name));

			// Null without a client, which drops the health and car parts from the texts.
			PlayerEntity me = Game.s.hasClient ? Game.s.client.curEntity : null;
			foreach (HealthPickup h in FindObjectsOfType<HealthPickup>()) {
				sodas.Add(h);
			}
			// The first soda still present, if any, whose position is shown.
			HealthPickup lying = sodas.FirstOrDefault(h => h);
			soda.text = "sodas bought " + sodas.Count + ", taken " + sodas.Count(h => !h) + (lying ? ", one at " + V(lying.transform.position) : "") +
				(me ? "; health " + me.health.ToString("0") + "/" + me.maxHealth.ToString("0") : "");

			Transform t = FindObjectOfType<Train_PA>().transform;
			train.text = "train at " + V(t.position) + ", ambient volume " + t.GetComponent<AudioSource>().volume.ToString("0.0") +
				(me ? "; the car " + (me.tf.parent == t ? "rides in it" : "is off it") + " at " + V(me.tf.position) : "");

			Pedestrian[] peds = FindObjectsOfType<Pedestrian>();
			foreach (Pedestrian p in peds) {
				// A pedestrian's first frame only records its position; one seen at (0,0,0) and
				// next at (0,0,3) adds 3.
				if (last.TryGetValue(p, out Vector3 prev)) {
					walked += Vector3.Distance(prev, p.transform.position);
				}
				last[p] = p.transform.position;
			}
			// Names of each pedestrian's active child models.
			List<string> shown = peds.SelectMany(p => p.transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => c.name)).ToList();
			people.text = "pedestrians " + peds.Length + ": shown " + shown.Count + " (" + string.Join(", ", shown) + ")" +
				", walking " + peds.Count(p => p.GetComponent<Animator>().GetBool("isWalking")) + ", walked " + walked.ToString("0") + " m";

			NavMeshController[] f = FindObjectsOfType<NavMeshController>();
			Vector3 cam = Camera.main.transform.position;
			agents.text = "followers on " + f.Count(a => a.enabled) + "/" + f.Length + " at " +
				string.Join(", ", f.Select(a => Vector3.Distance(a.transform.position, cam).ToString("0"))) + " m from the camera" +
				"; waypoints " + WaypointManager.waypoints.Count;
		}
	}
}
