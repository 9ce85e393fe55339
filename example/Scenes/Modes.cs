using UnityEngine;
using Zalritor;

namespace Example {
	// The maps of the other modes, on the shared map builder, each with bots (BotManager) for a client alone and the readout:
	// Soccar (soccer: the ball, two goals), Race (the finish line), Defend (victims' homes, the escape zone and its HUD).
	public static partial class Scenes {
		static void RegisterModes() {
			Host.RegisterScene("Soccar", () => Map(PlayMode.Arena, ArenaMode.TeamDeathMatch, true, typeof(GameManager), SoccarObjects));
			Host.RegisterScene("Race", () => Map(PlayMode.Race, ArenaMode.TeamDeathMatch, false, typeof(GameManagerRace), RaceObjects));
			Host.RegisterScene("Defend", () => Map(PlayMode.Defend, ArenaMode.TeamDeathMatch, false, typeof(GameManager), DefendObjects));
		}

		static BotManager Bots(int count, float speed) {
			BotManager bots = Obj("BotManager").AddComponent<BotManager>();
			bots.maxSpawnCount = count;
			bots.botSpeed = speed;
			return bots;
		}

		// Moves a team's base, its spawn facing the way given.
		static void MoveBase(string team, Vector3 pos, Vector3 facing) {
			Transform b = GameObject.Find("BaseTeam-" + team).transform;
			b.position = pos;
			b.GetComponent<Base>().spawnTF.rotation = Quaternion.LookRotation(facing);
		}

		// Red defends the red goal at -z and scores in the blue one at +z; a goal turns both nets yellow. The ball slows as it rolls.
		static void SoccarObjects() {
			Bots(3, 20);
			Readout();
			SetField(Object.FindObjectOfType<GameManager>(), "sndCountGetReady", AudioClip.Create("GetReady", 44100, 1, 44100, false));
			MoveBase("red", new Vector3(0, 0, -60), Vector3.forward);
			MoveBase("blue", new Vector3(0, 0, 60), Vector3.back);
			GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			ball.name = "SoccarBall";
			ball.transform.position = new Vector3(0, 1, 0);
			ball.transform.localScale = Vector3.one * 2;
			SoccarBall sb = ball.AddComponent<SoccarBall>();
			ball.GetComponent<Rigidbody>().drag = 0.2f;
			sb.goalZ = 120;
			sb.explodePrefabs = new[] { Prefab("GoalBlast", null) };
			sb.bounceSounds = new[] { AudioClip.Create("Bounce", 4410, 1, 44100, false) };
			Material goalMat = new Material(Shader.Find("Standard")) { color = Color.yellow };
			foreach (int side in new[] { -1, 1 }) {
				GameObject net = Obj(side < 0 ? "GoalRed" : "GoalBlue", null, new Vector3(0, 3, side * 125));
				net.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.white };
				net.AddComponent<GoalMaterialChange>().goalMat = goalMat;
			}
		}

		// Both teams start side by side; the finish line (Game.finishBox) is 300 ahead. The bots are quick enough to cross it
		// within the 10 s the board shows after the client car's win.
		static void RaceObjects() {
			Bots(3, 25);
			Readout();
			MoveBase("red", new Vector3(-5, 0, -150), Vector3.forward);
			MoveBase("blue", new Vector3(5, 0, -150), Vector3.forward);
			GameObject finish = Obj("Finish", null, new Vector3(0, 0, 150));
			TriggerBox(finish, new Vector3(60, 10, 2));
			Obj("Sparks", finish.transform).SetActive(false);
			Object.FindObjectOfType<Game>().finishBox = finish.AddComponent<FinishBox>();
		}

		// Two homes of two cows each; the cows run for the escape zone while the bots (from the far base) come for them.
		static void DefendObjects() {
			// 10 m/s once the cars' ground friction (0.99 a step) has taken its part.
			Bots(3, 10.1f);
			Readout();
			MoveBase("blue", new Vector3(0, 0, 180), Vector3.back);
			GameManagerDefend gm = Object.FindObjectOfType<GameManagerDefend>();
			gm.victimPrefab = Prefab("Cow", c => {
				c.AddComponent<Player>();
				c.AddComponent<Rigidbody>().isKinematic = true;
				c.AddComponent<BoxCollider>();
			});
			gm.victimSpeed = 6;
			foreach (int x in new[] { -60, 60 }) {
				gm.victimHomes.Add(Obj("Barn", null, new Vector3(x, 0, 60)).transform);
			}
			GameObject zone = Obj("EscapeZone", null, new Vector3(0, 0, -120));
			TriggerBox(zone, new Vector3(20, 10, 20));
			zone.AddComponent<EscapeZoneTrigger>();
			gm.escapeZone = zone.transform;
			Obj("EscapeVehicleSpawn", null, new Vector3(0, 1, -100)).AddComponent<EscapeVehicleSpawn>();

			CanvasDefender hud = Object.FindObjectOfType<CanvasDefender>();
			Transform canvas = hud.transform;
			hud.infoTxt = Txt("DefendInfo", canvas);
			hud.bucksTxt = Txt("BucksEarned", canvas);
			hud.panelDash = Obj("Dash", canvas);
			hud.numBucksTxt = Txt("Bucks", hud.panelDash.transform);
			hud.panelStats = Obj("Stats", canvas);
			Transform stats = hud.panelStats.transform;
			hud.numEnemiesDestroyedTxt = Txt("EnemiesDestroyed", stats);
			hud.numVictimsTxt = Txt("Victims", stats);
			hud.numRescuedTxt = Txt("Rescued", stats);
			hud.numHomesTxt = Txt("Homes", stats);
			hud.numLifesTxt = Txt("Lives", stats);
			hud.panelResults = Obj("DefendResults", canvas);
			Transform results = hud.panelResults.transform;
			hud.resultTxt = Txt("Result", results);
			hud.resultEnemiesKilledTxt = Txt("ResultEnemies", results);
			hud.resultVictimsTxt = Txt("ResultVictims", results);
			hud.resultRescuedTxt = Txt("ResultRescued", results);
			hud.resultHomesTxt = Txt("ResultHomes", results);
			hud.resultLifesTxt = Txt("ResultLives", results);
			hud.scoreTxt = Txt("Score", results);
			Btn("ResultsContinue", results, "Continue").onClick.AddListener(hud.doResultsContinueBtn);
			hud.panelResults.SetActive(false);
		}
	}
}
