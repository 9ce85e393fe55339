using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zalritor {
	// Bots that fill the round while this client plays alone; they leave when another human joins.
	// They play the mode once the client may drive: in soccer each drives behind the ball and, near it, through it at kick speed
	// toward the goal it attacks, in a race it drives to the finish (on after the client's), in defend (all of them the client's
	// enemies) it drives to the nearest victim and abducts it, and shoots the client's car within shootRange once each shootDelay.
	public class BotManager : MonoBehaviour {
		public static BotManager s;
		public bool dbMode;
		public int maxSpawnCount = 5;
		public float botSpeed = 20, kickSpeed = 30, reach = 3, shootRange = 40, shootDelay = 1;
		[System.NonSerialized] public bool isActive;
		[System.NonSerialized] public List<Player> bots = new List<Player>();
		Dictionary<Player, float> timeOfLastShot = new Dictionary<Player, float>();

		void Awake() {
			s = this;
		}

		// In an arena each bot joins the weaker team (with fewer players when all else is even), elsewhere the client's enemy
		// team; each in the first car, at its base.
		public void startSpawnBots() {
			isActive = true;
			for (int i = bots.Count; i < maxSpawnCount; i++) {
				Player bot = new GameObject("Bot " + (i + 1)).AddComponent<Player>();
				bot.isBot = true;
				bot.nickname = bot.name;
				List<Player> all = Game.s.getAllPlayers();
				TeamName fewer = all.Count(p => p.teamNameEnum == TeamName.Red) > all.Count(p => p.teamNameEnum == TeamName.Blue) ? TeamName.Blue : TeamName.Red;
				bot.init(false, -(i + 1), -(i + 1), Game.playMode != PlayMode.Arena ? Game.s.client.enemyTeamName : GameManager.s.GetWeakerTeam(fewer).ToString().ToLower(), 0, false);
				bot.curEntity.OnDeath.AddListener(() => GameManager.s.playerKilledEnemy(bot));
				if (bot.curEntity.homeBase) {
					bot.curEntity.initPos(bot.curEntity.homeBase.spawnTF);
				}
				bot.assignIsEnemy();
				bots.Add(bot);
				Game.s.addOtherPlayer(bot);
			}
		}

		public void otherPlayerJoinedRoom() {
			foreach (Player bot in bots) {
				Game.s.removeOtherPlayer(bot);
				Destroy(bot.curEntity.gameObject);
				Destroy(bot.gameObject);
			}
			bots.Clear();
			isActive = false;
		}

		public void allPlayersLeftRoom() {
			startSpawnBots();
		}

		public void goalWon(PlayerEntity scorer) {
			scorer.player.goalsWon++;
			Game.s.addTeamGoal(scorer.player.teamNameEnum, scorer.player);
		}

		void FixedUpdate() {
			if (!isActive || !Game.s.gameActive && Game.s.gameState != GameState.FinishRace || GameManager.s.countingToNextRound) {
				return;
			}
			for (int i = 0; i < bots.Count; i++) {
				if (bots[i].isAlive) {
					play(bots[i], botSpeed * (1 - i * 0.05f));
				}
			}
		}

		void play(Player bot, float speed) {
			PlayerEntity e = bot.curEntity;
			Vector3 target;
			Player client = Game.s.client;
			if (Game.playMode == PlayMode.Defend && client.isAlive && Vector3.Distance(e.tf.position, client.tf.position) < shootRange
				&& Time.time - (timeOfLastShot.TryGetValue(bot, out float last) ? last : -shootDelay) >= shootDelay) {
				timeOfLastShot[bot] = Time.time;
				client.netPlayer.photonView.RPC("RPCdoDamage", PhotonTargets.All, bot.photonID, client.photonID, -e.gun.weaponLauncher.projectilePrefab.GetComponent<mgProjectile>().damage, Vector3.zero);
			}
			if (GameData.s.settings.isSoccarGame) {
				SoccarBall ball = SoccarBall.s;
				Vector3 shot = (new Vector3(0, ball.tf.position.y, bot.teamNameEnum == TeamName.Red ? ball.goalZ : -ball.goalZ) - ball.tf.position).normalized;
				target = ball.tf.position - shot * reach;
				if (Vector3.Distance(e.tf.position, ball.tf.position) < reach * 1.5f && Vector3.Dot(ball.rb.velocity, shot) < kickSpeed / 2) {
					target = ball.tf.position + shot * reach;
					speed = kickSpeed;
				}
			} else if (Game.playMode == PlayMode.Race && (Game.s.gameState == GameState.Racing || Game.s.gameState == GameState.FinishRace) && bot.rankWon == 0) {
				target = Game.s.finishBox.transform.position;
			} else if (Game.playMode == PlayMode.Defend && GameManagerDefend.s.victims.Exists(v => v.gameObject.activeSelf)) {
				Player victim = GameManagerDefend.s.victims.Where(v => v.gameObject.activeSelf).OrderBy(v => Vector3.Distance(v.transform.position, e.tf.position)).First();
				target = victim.transform.position;
				if (Vector3.Distance(e.tf.position, target) < reach) {
					GameManagerDefend.s.abductVictim(victim);
				}
			} else {
				return;
			}
			Vector3 to = target - e.tf.position;
			to.y = 0;
			if (to.magnitude > 0.1f) {
				e.tf.rotation = Quaternion.LookRotation(to);
			}
			e.rb.velocity = to.normalized * speed + Vector3.up * e.rb.velocity.y;
		}
	}
}
