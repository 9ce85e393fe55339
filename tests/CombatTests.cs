using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	public class CombatTests : VehicleTest {
		static Player Bot() => Game.s.otherPlayers.Single(p => p.isBot && p.teamName == "blue");

		// The jet comes down short of the blue base and shoots its bot: this client, the master, applies the hits
		// (RPCdoDamage, RPCnewHealth), announces the kill and scores it (RPCnewKill, team kills, XP). The next round brings the
		// bot back at its base with full health.
		[Fact]
		public void ShotsKillABot() {
			Player me = Join("Carrier");
			Player bot = Bot();
			Host.Hold("w");
			Host.Run(210);
			Host.Release("w");
			Assert.True(Host.RunUntil(() => me.drivingCar.wheelsOnGround == 4 && me.curEntity.curVelMag < 8, 600));
			Host.Run(60);
			Aim(bot.curEntity.tf.position);
			Host.Hold(KeyCode.Mouse0);
			Assert.True(Host.RunUntil(() => bot.curEntity.health == 60, 150));
			Assert.True(Sent("RPCdoDamage", me.photonID, bot.photonID, -40f) && Sent("RPCnewHealth", bot.photonID, 60f));
			Assert.True(Host.RunUntil(() => !bot.isAlive, 120));
			Assert.True(me.killsWon == 1 && me.xpEarned == 25 && Game.s.teamRedKills == 1);
			Assert.Equal(bot.nickname + " was killed by Ann!", Game.s.lastInformMsg);
			Assert.Contains("+25xp", UIHost.Texts());
			Game.s.beganTimeLeft = Time.time - Game.s.startTime + 1;
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Results, 120));
			Assert.True(Host.RunUntil(() => Game.s.gameState == GameState.Battle, 900));
			Assert.True(bot.isAlive && bot.curEntity.health == bot.curEntity.maxHealth);
			Assert.True(Vector3.Distance(bot.curEntity.homeBase.spawnTF.position, bot.curEntity.tf.position) < 1.5f);
		}

		// On the deck the turret turns to the mouse and the gun fires rockets while the button is held, shown to the other
		// player by RPCshowFireAim; the deck cannon turns to the mouse and fires once per click.
		[Fact]
		public void GunsAimAndFire() {
			Player me = Join("Carrier");
			Remote("Bob", "blue");
			Host.Run(60);
			Transform turret = me.curEntity.tf.Find("Turret"), cannon = GameObject.Find("Cannon").transform;
			Vector3 target = me.curEntity.tf.position + new Vector3(-40, 5, -60);
			float cannonOff = Vector3.Angle(cannon.forward, target - cannon.position);
			Aim(target);
			Host.Run(240);
			Assert.True(Vector3.Angle(cannon.forward, target - cannon.position) < cannonOff / 4);
			Assert.InRange(Vector3.Angle(Vector3.ProjectOnPlane(turret.forward, Vector3.up),
				Vector3.ProjectOnPlane(me.curEntity.gun.aimPos - turret.position, Vector3.up)), 0, 5);
			Host.Hold(KeyCode.Mouse0);
			Host.Run(30);
			Assert.True(Host.FindAll<mgProjectile>().Count(p => p.pentity == me.curEntity) > 2 && Sent("RPCshowFireAim", me.photonID));
			Assert.Single(Host.FindAll<mgProjectile>(), p => !p.pentity);
		}

		// A gun that turns a child of its own (its barrel) aims that child at the mouse and fires along it.
		[Fact]
		public void AGunTurnsItsBarrel() {
			Join("Carrier");
			Transform cannon = GameObject.Find("Cannon").transform, barrel = new GameObject("Barrel").transform;
			barrel.SetParent(cannon, false);
			typeof(Gun).GetField("rotateObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cannon.GetComponent<Gun>(), barrel.gameObject);
			Vector3 target = cannon.position + new Vector3(-40, 5, -60);
			Aim(target);
			Host.Run(240);
			Assert.InRange(Vector3.Angle(barrel.forward, target - barrel.position), 0, 5);
			Host.Press(KeyCode.Mouse0);
			Host.Step();
			Assert.InRange(Vector3.Angle(Host.FindAll<mgProjectile>().Single(p => !p.pentity).transform.forward, barrel.forward), 0, 1);
		}

		// A rocket on the heart counts as a kill and the heart floats on, far ahead of the client.
		[Fact]
		public void TheHeartCountsAKillAndMovesOn() {
			Player me = Join("Carrier");
			GameObject heart = GameObject.Find("Heart");
			Aim(heart.transform.position);
			Host.Hold(KeyCode.Mouse0);
			Assert.True(Host.RunUntil(() => !heart, 120));
			Assert.True(me.killsWon == 1 && me.xpEarned == 25);
			Assert.InRange(Vector3.Distance(GameObject.Find("Heart(Clone)").transform.position, me.curEntity.tf.position), 600, 1500);
		}

		// Another player's shot shows from its gun; its hits on this client count once per message, the last one kills
		// and scores for it.
		[Fact]
		public void AnotherPlayersShotsHurtAndKill() {
			Player me = Join("Arena");
			Player bob = Remote("Bob", "blue");
			Host.Run(2);
			From(bob, "RPCshowFireAim", bob.photonID, me.curEntity.tf.position, Vector3.forward);
			Assert.Single(Host.FindAll<mgProjectile>(), p => p.pentity == bob.curEntity);
			From(bob, "RPCdoDamage", bob.photonID, me.photonID, -40f, Vector3.zero);
			From(bob, "RPCdoDamage", bob.photonID, me.photonID, -40f, Vector3.zero);
			Assert.True(me.curEntity.health == 60 && Sent("RPCnewHealth", me.photonID, 60f));
			Host.Step();
			From(bob, "RPCdoDamage", bob.photonID, me.photonID, -40f, Vector3.zero);
			Host.Step();
			From(bob, "RPCdoDamage", bob.photonID, me.photonID, -40f, Vector3.zero);
			Assert.True(!me.isAlive && bob.killsWon == 1 && Game.s.teamBlueKills == 1 && Sent("RPCnewKill", bob.photonID, me.photonID));
		}

		// This client's bullet on another player's car is reported to it and leaves a hole, which goes when that car dies
		// (its owner's RPCnewHealth); the owner's RPCnewKill scores the kill here.
		[Fact]
		public void OurHitIsReportedAndItsHoleGoesWithTheCar() {
			Player me = Join("Arena");
			Player bob = Remote("Bob", "blue");
			Host.Run(5);
			Aim(bob.curEntity.tf.position);
			Host.Press(KeyCode.Mouse0);
			Assert.True(Host.RunUntil(() => Sent("RPCdoDamage", me.photonID, bob.photonID, -10f), 180));
			Assert.NotNull(bob.curEntity.GetComponentInChildren<BulletHole>());
			From(bob, "RPCnewHealth", bob.photonID, 0f);
			From(bob, "RPCnewKill", me.photonID, bob.photonID);
			Host.Step();
			Assert.True(!bob.isAlive && !bob.curEntity.GetComponentInChildren<BulletHole>() && me.killsWon == 1 && me.xpEarned == 25);
		}

		// Self destruct from the pause menu ends this client's car, which stops driving though W is held, and tells the others;
		// another player's comes by RPC.
		[Fact]
		public void SelfDestruct() {
			Player me = Join("Arena");
			Player bob = Remote("Bob", "blue");
			Host.Hold("w");
			Host.Run(60);
			Host.Press("escape");
			Host.Step();
			Assert.True(UIHost.Click("SelfDestruct"));
			Assert.True(!me.isAlive && Sent("RPCselfDestruct", me.photonID, "self destructed!"));
			Assert.True(Host.RunUntil(() => me.curEntity.curVelMag < 2, 400));
			From(bob, "RPCselfDestruct", bob.photonID, "self destructed!");
			Assert.True(!bob.isAlive && Game.s.lastInformMsg == "Bob self destructed!");
		}
	}
}
