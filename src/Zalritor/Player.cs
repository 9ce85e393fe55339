using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
	// A player of the round (the local client, another human or a bot): team, score, XP and the entity it plays.
	public class Player : MonoBehaviour {
		[System.NonSerialized] public bool isClient, isBot, isEnemy, canExitCar = true, savedClientXP, killedHoldingFlag, reported;
		[System.NonSerialized] public int photonID, actorID, curXP, curLevel, xpEarned, rankWon, killsWon, flagsWon, goalsWon;
		[System.NonSerialized] public double rankWonElapsedTime;
		[System.NonSerialized] public string nickname = "", teamName = "", enemyTeamName = "";
		[System.NonSerialized] public TeamName teamNameEnum, enemyTeamNameEnum;
		[System.NonSerialized] public float timeOfLastActivity, damageICausedSinceCapture, dmgLocalPlayerCaused, secsSinceKilled;
		[System.NonSerialized] public PlayerEntity curEntity;
		[System.NonSerialized] public mgCar drivingCar;
		[System.NonSerialized] public mgSoldier soldier;
		[System.NonSerialized] public mgNetPlayer netPlayer;
		// Damage taken this life per shooter, and the timestamp of each shooter's last accepted hit.
		[System.NonSerialized] public Dictionary<int, float> damageRecord = new Dictionary<int, float>();
		Dictionary<int, double> lastHitTime = new Dictionary<int, double>();

		public Transform tf { get { return curEntity ? curEntity.tf : transform; } }
		public bool isAlive { get { return curEntity && curEntity.isAlive; } }
		public bool isInCar { get { return drivingCar != null; } }
		public int netID { get { return photonID; } }

		// The entity is the one on this object or its children (the player prefab's car), else the chosen car prefab.
		public void init(bool isMine, int viewID, int actorID, string team, int carNum, bool testing) {
			isClient = isMine;
			if (isMine) {
				Game.s.client = this;
			}
			photonID = viewID;
			this.actorID = actorID;
			timeOfLastActivity = Time.time;
			netPlayer = GetComponent<mgNetPlayer>();
			curEntity = GetComponentInChildren<PlayerEntity>();
			if (!curEntity) {
				curEntity = Instantiate(GameData.s.settings.carPrefabs[carNum], transform.position, transform.rotation).GetComponent<PlayerEntity>();
			}
			curEntity.player = this;
			drivingCar = curEntity as mgCar;
			if (drivingCar) {
				drivingCar.insertPlayer(this, false);
			}
			soldier = GetComponentInChildren<mgSoldier>();
			assignTeam(team, true);
		}

		// The client is active while it gives input; idle too long, GameManager logs it out.
		void Update() {
			if (isClient && Input.anyKey) {
				timeOfLastActivity = Time.time;
			}
		}

		// The client's XP grows at once; a winning team's players get their round's XP once more when it is saved.
		public void addXPearned(int xp) {
			xpEarned += xp;
			if (isClient) {
				assignLevel(curXP + xp);
				if (Game.isMultiplayer) {
					GameManager.s.setMyCustomProp("xpEarned", "" + xpEarned);
				}
			}
		}
		public int getXPearned() { return xpEarned; }
		public void resetXPearned() { xpEarned = 0; }
		public void assignXPearned(int xp) { xpEarned = xp; }

		public void assignLevel(int xp) {
			curXP = xp;
			curLevel = Game.calcLevel(xp);
		}

		public void assignTeam(TeamName team, bool assignHomeBase) {
			assignTeam(team.ToString(), assignHomeBase);
		}
		public void assignTeam(string team, bool assignHomeBase) {
			teamName = team.ToLower();
			teamNameEnum = teamName == "red" ? TeamName.Red : TeamName.Blue;
			enemyTeamNameEnum = teamNameEnum == TeamName.Red ? TeamName.Blue : TeamName.Red;
			enemyTeamName = enemyTeamNameEnum.ToString().ToLower();
			if (assignHomeBase && curEntity) {
				curEntity.homeBase = teamNameEnum == TeamName.Red ? Base.red : Base.blue;
				if (drivingCar && drivingCar.pentityType == PentityType.Jet) {
					drivingCar.jetParams.aircraftCarrier = System.Array.Find(FindObjectsOfType<AircraftCarrier>(), c => c.teamName == teamNameEnum);
				}
			}
		}

		public void assignIsEnemy() {
			isEnemy = Game.s.hasClient && teamName != Game.s.client.teamName;
		}

		public List<PlayerEntity> getTeammates() {
			List<PlayerEntity> mates = new List<PlayerEntity>();
			foreach (Player p in Game.s.getAllPlayers()) {
				if (p != this && p.teamName == teamName) {
					mates.Add(p.curEntity);
				}
			}
			return mates;
		}

		// Others see the entity destroyed by RPCselfDestruct; here its health goes to 0.
		public void selfDestruct(string msg) {
			if (Game.isMultiplayer && netPlayer) {
				netPlayer.photonView.RPC("RPCselfDestruct", PhotonTargets.Others, photonID, msg);
			}
			curEntity.updateHealth(0, PlayerEntity.InjuryCause.Suicide);
		}
		public void selfDestroy() { selfDestruct("self destructed!"); }

		// A hit counts once: the same shooter's hit with the same timestamp is a duplicate.
		public bool recordDamageThisLife(int shooterID, float dmg, PlayerEntity.InjuryCause cause, double timestamp) {
			if (lastHitTime.TryGetValue(shooterID, out double prev) && prev == timestamp) {
				return false;
			}
			lastHitTime[shooterID] = timestamp;
			damageRecord[shooterID] = (damageRecord.TryGetValue(shooterID, out float sum) ? sum : 0) + dmg;
			return true;
		}
		public void startLife() {
			damageRecord.Clear();
			lastHitTime.Clear();
		}

		// The valentine heart target counts as a kill.
		public void valentineKill() {
			killsWon++;
			int xp = Mathf.RoundToInt(GameData.s.settings.xpEarnedForKill * GameData.s.settings.earnXPcoef);
			addXPearned(xp);
			GameManager.s.informXPEarned(xp, "Heart");
		}
	}
}
