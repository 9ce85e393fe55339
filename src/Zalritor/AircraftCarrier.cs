/*
 * Places a client jet on a carrier's spawn point and holds its heading while it is on the deck.
 * Awake looks up the root Rigidbody and the "spawnPos" child, which init needs. Until init runs,
 * the LateUpdate and trigger callbacks do nothing. Entering or staying in the trigger with the
 * jet's net sphere collider sets isOnRunway, and LateUpdate then pins the jet's rotation to the
 * spawn rotation. Leaving the trigger clears the flag and stops all tracking until init is called
 * again.
 */
using UnityEngine;

namespace Zalritor
{
	public class AircraftCarrier : MonoBehaviour
	{
		public TeamName teamName;
		public AudioClip runwaySnd;

		mgCar clientJet;
		Rigidbody rb;
		Rigidbody clientRB;
		Transform clientTF;
		[System.NonSerialized]
		public Transform spawnPosTF;
		private bool inited;

        private void Awake()
        {
            if (teamName == TeamName.none)
                Debug.LogError("Aircraft Carrier requires a TeamName!");
			rb = transform.root.GetComponent<Rigidbody>();
			spawnPosTF = transform.root.Find("spawnPos");
        }

        public void init(mgCar jet)
		{
			print("Aircraft Carrier Launch Client!");
			clientJet = jet;
			clientRB = clientJet.rb;
			clientTF = clientJet.tf;

			clientTF.position = spawnPosTF.position;
			clientTF.rotation = spawnPosTF.rotation;

			var t = Game.s.cam.transform;
			// The camera starts 20 units behind the jet and 10 units above it, with the jet's
			// heading.
			t.position = clientTF.position - clientTF.forward * 20 + Vector3.up * 10;
			t.rotation = clientTF.rotation;

			inited = true;
			
			jet.carSound.playRunwaySnd(runwaySnd);
		}


		private void LateUpdate()
		{
			if (!inited) return;
			if (clientJet.jetParams.isOnRunway)
			{
				clientTF.rotation = spawnPosTF.rotation;
			}
		}

        void OnTriggerStay(Collider col)
		{
			if (!inited) return;
			if (col != clientJet.netSphereCol) return;

			clientJet.jetParams.isOnRunway = true;
		}

		void OnTriggerExit(Collider col)
		{
			if (!inited) return;
			if (col != clientJet.netSphereCol) return;

			clientJet.jetParams.isOnRunway = false;
			inited = false;
		}
	}
}
