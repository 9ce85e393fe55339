/*
 * Runs the match ball. It records the last toucher overall and per team, detects goals when the
 * ball passes ±goalZ or when hitGoal is called, and credits each goal through single player, bots
 * or the network player. A goal sets inGoalMode, raises onGoal, parks the ball as kinematic at its
 * start position and schedules resetGoalRound after scoreTimeDur. That reset restores play and
 * raises onNextRound. In multiplayer, remote state arrives through updatePhysics and is blended in
 * FixedUpdate. A room property named SoccarBallToucher tells each client whether it should
 * broadcast the ball's state.
 */
using UnityEngine;
using Game2Scene;

namespace Zalritor
{
	[RequireComponent(typeof(AudioSource))]
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(SphereCollider))]
	public class SoccarBall : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so other components must read it only after the ball's Awake has run.
		/// </summary>
		public static SoccarBall s;

		/// <summary>
		/// Starting with an empty handler lets hitGoal and resetGoalRound raise these events
		/// without a null check.
		/// </summary>
		public event System.Action onGoal = () => { };
		public event System.Action onNextRound = () => { };

		public GameObject[] explodePrefabs;
		public AudioClip[] bounceSounds;

		AudioSource asrc;

		public float scoreTimeDur = 5f;
		float hitGoalTime;

		/// <summary>
		/// The goal lines sit at z = +goalZ (blue) and z = -goalZ (red). FixedUpdate tests the
		/// ball's z against both.
		/// </summary>
		public float goalZ = 209f;
		public Transform tf { get; private set; }
		public SphereCollider col { get; private set; }
		public Vector3 hitGoalPos { get; private set; }
		public Vector3 futureBouncePos { get; private set; }
		public Player lastTouchedBy { get; set; }

		Player lastTouchedByRed;
		Player lastTouchedByBlue;


		/// <summary>
		/// Zero means there is no remote position to follow. FixedUpdate lerps toward any other
		/// value.
		/// </summary>
		Vector3 updatePos = Vector3.zero;
		public float lerpRate = 1f;

		public Rigidbody rb { get; private set; }

		Vector3 startPos;

		bool lastTouchedByBot;
		public bool inGoalMode{ get; private set; }
		bool invokingResetGoalRound;
		int cRound;
		/// <summary>
		/// Time of the last local touch. Remote updates are ignored for one second after it.
		/// </summary>
		float timeOfClientTouchReport;
		/// <summary>
		/// Counts physics steps so that some checks run only every 8th or 10th step.
		/// </summary>
		int cFixedUpdate;

		void Awake()
		{
			s = this;
			asrc = GetComponent<AudioSource>();
			rb = GetComponent<Rigidbody>();
			tf = transform;
			col = GetComponent<SphereCollider>();
			startPos = tf.position;
		}

		public void hitClosestGoal()
		{
			// in ice arena v0, midpoint goal was added, this is so accidental goals end up counting for whoever is closest

			if (tf.position.z >= 0)
			{
				hitGoal(TeamName.Blue);
			}
			else
			{
				hitGoal(TeamName.Red);
			}
		}

		public void hitGoal(TeamName goalColor, Vector3?goalPos = null)
		{
			print("hitGoal: "+goalColor);
			print("Game.s.gameState="+Game.s.gameState);
			if (Game.s.gameState == GameState.Results) return;

			print("inGoalMode="+inGoalMode);
			// inGoalMode is set before onGoal is raised, so a second goal call during the same
			// goal, including one from a handler, returns here.
			if (inGoalMode) return;

			if (goalPos.HasValue == false)
			{
				goalPos = tf.position;
			}

			hitGoalPos = goalPos.Value;

			inGoalMode = true;

			startInvokeResetGoalRound();
			onGoal();

			hitGoalTime = Time.time;

			print("EXPLODE!  hitGoal: " + goalColor);

			Instantiate(explodePrefabs[0], tf.position, Quaternion.identity);

			if (Game.isSinglePlayer)
			{
				Game.s.startGameState(GameState.GoalWon);
			}
			else
			{
				// Takes the last toucher from the team opposite the goal's colour, which is the
				// credited team. For example, a Red goal looks at lastTouchedByBlue.
				var target = goalColor == TeamName.Red ? lastTouchedByBlue : lastTouchedByRed;
				if (target && target.isBot)
				{
					BotManager.s.goalWon(target.curEntity);
				}
				else if (BotManager.s.isActive && target == null)
				{
					// With bots active and no opposing toucher, the goal goes straight to the
					// other team. This branch returns before lockBall.
					Game.s.addTeamGoal(goalColor == TeamName.Red ? TeamName.Blue : TeamName.Red, null);
					return;
				}
				else if (target == null || target != null && target.isClient == false)
				{
					// When the credited toucher is not the local client, the local client loses
					// only if it touched the ball last.
					if (lastTouchedBy && lastTouchedBy.isClient)
					{
						Game.s.client.netPlayer.goalLose();
					}
				}
				else if (target && target.isClient)
				{
					Game.s.client.netPlayer.goalWon();
				}
			}

			// move the ball to a place where it cannot be hit
			lockBall();
		}

		/// <summary>
		/// Zeroes velocity and moves both the transform and the rigidbody to startPos. Making the
		/// body kinematic stops collisions from moving it.
		/// </summary>
		void lockBall()
		{
			//Stop the ball from being touched
			rb.velocity = Vector3.zero;
			tf.position = startPos;
			rb.position = tf.position;
			rb.isKinematic = true;
		}

		public void startInvokeResetGoalRound()
		{
			// Only the first call per round starts the Invoke. resetGoalRound clears the flag
			// again.
			if (invokingResetGoalRound == false)
			{
				invokingResetGoalRound = true;
				print("invokingResetGoalRound in: "+scoreTimeDur+" secs");
				// Invoke finds the method by its name string, so renaming resetGoalRound stops the
				// reset without a compile error.
				Invoke("resetGoalRound", scoreTimeDur);
			}
			else print("Already invokingResetGoalRound");
		}

		public void resetGoalRound()
		{
			// cRound counts completed resets and gates the countdown below.
			cRound++;
			print("SoccarBall: resetGoalRound! "+cRound);
			invokingResetGoalRound = false;
			inGoalMode = false;
			rb.isKinematic = false;
			tf.position = startPos;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			lastTouchedBy = null;
			lastTouchedByBlue = null;
			// Clearing every toucher means the next goal is credited only from touches made in the
			// new round.
			lastTouchedByRed = null;

			if (Game.s.hasClient)
			{
				// Stops the local client from thinking the ball is outside of the arena collider if the client is driving back into the arena 
				// when Game.s.gameState==GameState.SoccarPlayAnySpotReset which means the ball should be available to hit.
				Game.s.client.drivingCar.beginNextSoccarRound();
				foreach (var bot in BotManager.s.bots)
				{
					bot.drivingCar.beginNextSoccarRound();
				}
			}

			print("Game.s.otherPlayers.Count = " + Game.s.otherPlayers.Count);

			// Hit after the results screen goes away
			if (cRound > 1 || Game.isSinglePlayer || PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 1)
			{
				GameManager.s.startCountdownToNextCarRound();
			}
			onNextRound();
		}

		void OnCollisionExit(Collision collision)
		{
			if (BotManager.s.isActive)
			{
				predictBall(5f);
			}
			var colRB = collision.rigidbody;
			// Scales relative speed to 0–1 over 100 units. At speed 50, rv is 0.5, which with five
			// clips plays index round(4 × 0.5) = 2 at half volume. Below speed 20, no sound plays.
			float rv = Mathf.Clamp01(collision.relativeVelocity.magnitude / 100f);

			if (rv >= 0.2)
			{
				int soundIndex = Mathf.RoundToInt((bounceSounds.Length - 1) * rv);
				asrc.PlayOneShot(bounceSounds[soundIndex], rv);
			}

			Player getPlayer = null;

			if (colRB != null)
			{
				// Any rigidbody that touches the ball is expected to carry a PlayerEntity.
				getPlayer = colRB.GetComponent<PlayerEntity>().player;
				if (getPlayer.isClient)
				{
					lastTouchedBy = getPlayer;
					reportClientTouch();
					// Returns early because reportClientTouch has already assigned the local
					// client as toucher.
					return;
				}
				else if (getPlayer.isBot)
				{
					reportBotTouch(getPlayer);
				}
			}
		}

		public void reportBotTouch(Player bot)
		{
			assignToucher(bot);
		}

		public void clientBulletHit()
		{
			reportClientTouch();
		}

		public void reportClientTouch()
		{
			// updatePhysics uses this time to ignore remote state for one second, so the local hit
			// is not overwritten.
			timeOfClientTouchReport = Time.time;
			assignToucher(Game.s.client);
			if (Game.isMultiplayer)
			{
				Game.s.client.netPlayer.touchBall(rb.velocity, rb.angularVelocity, rb.position);
			}
		}

		public void assignToucher(Player touchedBy)
		{
			lastTouchedBy = touchedBy;

			if (touchedBy.teamNameEnum == TeamName.Red)
			{
				lastTouchedByRed = touchedBy;
			}
			else if (touchedBy.teamNameEnum == TeamName.Blue)
			{
				lastTouchedByBlue = touchedBy;
			}

			lastTouchedByBot = lastTouchedBy.isBot;

			// Only the master client writes the toucher, and only once the room property already
			// exists.
			if (PhotonNetwork.isMasterClient && PhotonNetwork.room.CustomProperties["SoccarBallToucher"] != null)
			{
				GameManager.s.setMyRoomProp("SoccarBallToucher", touchedBy.photonID);
			}
		}

		// PREDICTOR
		Vector3 predictBall(float projectTime, int skipFrames = 4)
		{
			// Integrates ahead in coarse steps. With a 0.02 fixed step and skipFrames 4, each step
			// is 0.08 s, so projectTime 5 gives RoundToInt(62.5) = 62 steps.
			float stepSize = Time.fixedDeltaTime * skipFrames;

			if (projectTime < stepSize / 2)
			{
				db.p("projectTime is not greater than stepSize/2 : " + stepSize / 2);
				return rb.position;
			}

			int steps = Mathf.RoundToInt(projectTime / stepSize);

			Vector3 pos = rb.position;
			Vector3 lastPos = pos;

			Vector3 vel = rb.velocity;
			float drag = rb.drag;

			float time = 0;

			for (int i = 0; i < steps; i++)
			{
				vel += Physics.gravity * stepSize;
				// Each step applies gravity, then linear drag, then an Euler position update.
				vel *= (1 - stepSize * drag);
				pos += vel * stepSize;
				time += stepSize;
				if (pos.y < col.radius)
				{
					// Keeps the predicted centre at least one radius above y = 0.
					pos = pos.newY(col.radius);
				}
				RaycastHit hit;
				
				var dist = (lastPos - pos).magnitude;

				// Sweeps the ball's sphere along this step against the Ground and Default layers.
				// The first hit is stored in futureBouncePos, and prediction stops there.
				if (Physics.SphereCast(new Ray(lastPos, (pos - lastPos).normalized), col.radius, out hit, dist, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Default")))
				{
					vel = Vector3.Reflect(vel, hit.normal);
					futureBouncePos = hit.point;
					break;
				}

				lastPos = pos;
			}

			return pos;
		}

		void stayAboveGround()
		{
			if (rb.position.y < col.radius)
			{
				rb.position = rb.position.newY(col.radius);
			}
		}

		public void updatePhysics(Vector3 vel, Vector3 angVel, Vector3 pos, float latency)
		{
			// Outside Battle the ball stays locked and the remote update is dropped.
			if (Game.s.gameState == GameState.Battle)
			{
				rb.isKinematic = false;
			}
			else
			{
				lockBall();
				return;
			}

			// Within one second of a local touch, remote state is discarded and any pending lerp
			// target is cleared.
			if (Time.time - timeOfClientTouchReport < 1)
			{
				updatePos = Vector3.zero;
			}
			else
			{
				rb.velocity = vel;
				rb.angularVelocity = angVel;
				updatePos = pos;
			}
		}

		void FixedUpdate()
		{
			if (Game.s.gameState == GameState.Battle)
			{
				rb.isKinematic = false;
			}
			else
			{
				lockBall();
				return;
			}

			cFixedUpdate++;

			if (updatePos != Vector3.zero)
			{
				// A gap over 100 units snaps straight to the target. Smaller gaps close by
				// lerpRate × fixedDeltaTime per step, for example 2% of the gap with rate 1 and a
				// 0.02 step.
				if ((updatePos - rb.position).magnitude > 100)
				{
					db.p("forcing pos");
					rb.position = updatePos;
				}
				else
				{
					rb.position = Vector3.Lerp(rb.position, updatePos, lerpRate * Time.fixedDeltaTime);
				}
			}

			// Every 10th physics step, unless a bot touched last, the room's toucher id decides
			// which client sends ball state.
			if (!lastTouchedByBot && cFixedUpdate % 10 == 0 && PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties["SoccarBallToucher"] != null)
			{
				int toucherPhotonID = (int)PhotonNetwork.room.CustomProperties["SoccarBallToucher"];
				if (toucherPhotonID != 0)
				{
					// When the local client is the named toucher, it stops following remote
					// positions and sends its own velocity, spin and position to the others.
					if (toucherPhotonID == Game.s.client.photonID)
					{
						updatePos = Vector3.zero;
						Game.s.client.netPlayer.photonView.RPC("RPCUpdateBallAccordingToMasterToucher", PhotonTargets.Others, rb.velocity, rb.angularVelocity, rb.position);
					}
					else
					{
						Player getPlayer = Game.s.getPlayerWithPhotonID(toucherPhotonID);

						if (getPlayer == null)
						{
							db.p("toucherPhotonID doesn't exist:" + toucherPhotonID);
						}
						else if (lastTouchedBy != getPlayer) // the room names another toucher
						{
							assignToucher(getPlayer);
						}
					}
				}
			}

			stayAboveGround();

			if (cFixedUpdate % 8 == 0)
			{
				RaycastHit hit;
				Vector3 above = Vector3.up;
				// Every 8th step, a ray from (0,1,0) toward the ball checks for Ground in between.
				// A hit is treated as the ball having passed through terrain, and the ball is
				// pulled back to one radius from the hit point, toward (0,1,0).
				if (Physics.Raycast(above, tf.position - above, out hit, (tf.position - above).magnitude, 1 << LayerMask.NameToLayer("Ground")))
				{
					tf.position = hit.point + (above - tf.position).normalized * col.radius;
					db.p("Out of bounds!  Hit: " + hit.collider.gameObject.name);
				}
			}

			if (tf.position.z <= -goalZ)
			{
				// A goal is detected here only when nobody, a bot or the local client touched the
				// ball last. A remote human's touch does not trigger a goal here.
				if (lastTouchedBy == null || lastTouchedBy.isBot || lastTouchedBy.isClient)
				{
					hitGoal(TeamName.Red);
				}
			}
			else if (tf.position.z >= goalZ)
			{
				if (lastTouchedBy == null || lastTouchedBy.isBot || lastTouchedBy.isClient)
				{
					hitGoal(TeamName.Blue);
				}
			}
		}
	}
}
