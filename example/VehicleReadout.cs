using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;
using static Example.Scenes;

namespace Example {
	// The vehicle and mode maps' readout: each frame it writes into its Texts what the client drives (position, speed, health,
	// turbo, wheels, lake, its driver's parts, and for a jet its runway, gear, contrail and exhaust), the pickup cars' drivers, the
	// soccer ball and its last toucher, and the fight (kills, XP earned, every player's team, position, health and race place), so
	// `show` prints it.
	public class VehicleReadout : MonoBehaviour {
		public Text vehicle, fight;
		static string Health(Player p) => p.nickname + " " + p.teamName + (p.curEntity ? " at " + V(p.curEntity.tf.position, "0") + " " +
			p.curEntity.health.ToString("0") : " -") + " hp " + p.killsWon + " kills" + (p.rankWon > 0 ? " place " + p.rankWon : "");

		void Update() {
			Game g = Game.s;
			if (!g.hasClient || !g.client.curEntity) {
				vehicle.text = fight.text = "";
				return;
			}
			PlayerEntity e = g.client.curEntity;
			mgCar car = g.client.drivingCar;
			string t = e.name + " at " + V(e.tf.position) + " speed " + e.curVelMag.ToString("0.0") + " health " + e.health.ToString("0");
			if (car) {
				t += " turbo " + car.turboJuice.ToString("0") + (car.turboActive ? " on" : "") + " wheels " + car.wheelsOnGround +
					(car.isInLake ? " in lake, depth " + car.underwaterDepth.ToString("0.0") : "") +
					"\ndriver: " + string.Join(", ", car.GetComponentInChildren<MTAvatar>().GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial.name));
				if (car.pentityType == PentityType.Jet) {
					t += "\njet: runway " + (car.jetParams.isOnRunway ? "held" : "left") + " altitude " + car.altitude.ToString("0") +
						" gear " + (car.GetComponentInChildren<Animator>().GetInteger("GearState") < 0 ? "up" : "down") +
						" contrail " + car.GetComponentInChildren<TrailRenderer>().widthMultiplier.ToString("0.0") +
						" exhaust " + car.GetComponentInChildren<ParticleSystem>().emissionRate.ToString("0");
				}
			}
			t += "\ncamera at " + V(g.cam.transform.position);
			if (CarManager.s && CarManager.s.cars != null) {
				t += "\n" + string.Join(", ", CarManager.s.cars.Select(c => "pickup " + c.netID + ": " + (c.hasPlayer ? c.player.nickname : "free")));
			}
			if (SoccarBall.s) {
				t += "\nball at " + V(SoccarBall.s.tf.position) + " speed " + SoccarBall.s.rb.velocity.magnitude.ToString("0.0") +
					" touched by " + (SoccarBall.s.lastTouchedBy ? SoccarBall.s.lastTouchedBy.nickname : "nobody");
			}
			vehicle.text = t;
			fight.text = "you: " + Health(g.client) + ", xp " + g.client.xpEarned + "\n" + string.Join(", ", g.otherPlayers.Select(Health));
		}
	}
}
