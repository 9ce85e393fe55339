using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
	// The defend mode: victims leave their homes for the escape zone while the enemies (bots) abduct them; rescues and kills pay bucks,
	// each of the client's lives is a vehicle that comes back at the escape vehicle's spawn.
	public class GameManagerDefend : MonoBehaviour {
		public static GameManagerDefend s;
		public int playerLives = 3;
		public List<Transform> victimHomes = new List<Transform>();
		// A victim is a Player named after what it is ("Cow").
		public GameObject victimPrefab;
		public int victimsPerHome = 2;
		public float victimSpeed = 3;
		public Transform escapeZone;
		[System.NonSerialized] public int totalVictims, totalVictimsAbducted, numVictimsRescued, playerLivesRemaining;
		[System.NonSerialized] public List<Player> victims = new List<Player>();
		[System.NonSerialized] public Transform escapeVehicleSpawn;

		CanvasDefender canvas { get { return CanvasGame.s as CanvasDefender; } }
		public int totalBucksEarnedForRescues { get { return numVictimsRescued * canvas.bucksPerVictimRescued; } }

		void Awake() {
			s = this;
		}

		void OnDestroy() {
			Game.OnGameStateChanged -= onGameStateChanged;
		}

		public void startGame() {
			playerLivesRemaining = playerLives;
			foreach (Transform home in victimHomes) {
				for (int i = 0; i < victimsPerHome; i++) {
					Player victim = Instantiate(victimPrefab, home.position + home.right * 2 * i, home.rotation).GetComponent<Player>();
					victim.nickname = victimPrefab.name;
					victims.Add(victim);
				}
			}
			totalVictims = victims.Count;
			Game.OnGameStateChanged += onGameStateChanged;
			if (canvas) {
				canvas.init(this);
			}
		}

		void onGameStateChanged(GameState state) {
			if (state == GameState.Results && canvas) {
				canvas.showResults(true);
			}
		}

		// During the battle the victims still out run for the escape zone; when none is out the round is over.
		void Update() {
			if (!Game.s.gameActive) {
				return;
			}
			bool anyOut = false;
			foreach (Player victim in victims) {
				if (victim.gameObject.activeSelf) {
					anyOut = true;
					victim.transform.position = Vector3.MoveTowards(victim.transform.position, escapeZone.position, victimSpeed * Time.deltaTime);
				}
			}
			if (!anyOut) {
				Game.s.endRound();
			}
		}

		public void rescueVictim(Player victim) {
			if (!victims.Contains(victim) || !victim.gameObject.activeSelf) {
				return;
			}
			victim.gameObject.SetActive(false);
			numVictimsRescued++;
			pay(canvas.bucksPerVictimRescued);
			canvas.showInfo(victim.nickname + " rescued!", 2, Color.green);
		}

		public void abductVictim(Player victim) {
			victims.Remove(victim);
			totalVictimsAbducted++;
			Destroy(victim.gameObject);
			canvas.showInfo(victim.nickname + " abducted!", 2, Color.red);
			canvas.updateStats();
		}

		// Kills pay as they happen.
		public void incrementTotalEnemiesKIlled(int total) {
			pay(canvas.bucksPerEnemy);
		}

		void pay(int bucks) {
			ClientData.s.Bucks += bucks;
			canvas.newBucks(ClientData.s.Bucks, bucks);
			canvas.updateStats();
		}

		// A bot killed a player: the client loses a life and comes back at the escape vehicle's spawn; the round ends with the last life.
		public void botKill(Player bot, Player playerKilled) {
			if (playerKilled.isClient) {
				if (--playerLivesRemaining <= 0) {
					Game.s.endRound();
				} else if (escapeVehicleSpawn) {
					playerKilled.curEntity.beginNextRound();
					playerKilled.curEntity.initPos(escapeVehicleSpawn);
				}
			}
			canvas.updateStats();
		}

		public void assignEscapeVehicleSpawn(Transform spawn) {
			escapeVehicleSpawn = spawn;
		}
	}
}
