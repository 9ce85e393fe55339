using System.Linq;
using Renvofen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// Block building on the Craft map: blocks placed on the grid into their chunk, support and falling, heat, terrain density,
	// cars built from blocks and driven, blueprints.
	public class BlockTests : GameTest {
		UniCraft uc;

		// A guest makes a room on the Craft map and spawns on foot at the red base, (8, 1.5, 3) facing +z, its view at
		// (8, 2.1, 3) over ground blocks at y 0; Tab opens the build tools: 1 terraform (selected), 2 cube, 3 driver seat, 4 wheel.
		void Enter() {
			Host.SetMouse(960, 540);
			Join("Craft", guest: true);
			Host.Run(30);
			Host.Press("tab");
			Host.Run(2);
			uc = UniCraft.s;
		}

		// The view turns to a world point: the mouse moves 10 pixels per degree from the screen's centre.
		static void Aim(Vector3 at) {
			Vector3 d = at - Camera.main.transform.position;
			Host.SetMouse(960 + Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg * 10, 540 - Mathf.Atan2(-d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg * 10);
			Host.Run(2);
		}
		static void Click() {
			Host.Press(KeyCode.Mouse0);
			Host.Run(2);
		}
		Block Add(float x, float y, float z, BlockType type = BlockType.cube) {
			Block b = new Block(1, type);
			b.isPlayerCreated = true;
			uc.addBlock(new Vector3(x, y, z), Quaternion.identity, ref b, true, true);
			return uc.getBlockAt(new Vector3(x, y, z));
		}
		// The block's object drawn by its chunk, if any.
		GameObject Drawn(Vector3 pos) => uc.chunkManager.getChunkContaining(pos).tf.GetComponentsInChildren<BlockObj>()
			.Select(o => o.gameObject).FirstOrDefault(o => o.transform.position == pos);

		[Fact]
		public void PlacedBlocksAreInTheirChunkRotatedAndNineOnTheCoarseGrid() {
			Enter();
			Assert.Contains("[1:terraform]", UIHost.Texts());
			Host.Press("2");
			Aim(new Vector3(11, 0.5f, 8));
			Host.Scroll(1);
			Click();
			Vector3 at = new Vector3(11, 1, 8);
			Assert.Equal(BlockType.cube, uc.getBlockAt(at).type);
			Assert.Equal(1, uc.getBlockAt(at).rot);
			Assert.Same(uc.getBlockAt(at), uc.chunkManager.getChunkContaining(at).blocks[at]);
			Assert.True(Block.RotationTypes[1] == Drawn(at).transform.rotation);

			uc.uniPlayer.quantizeGrid = 2;
			Aim(new Vector3(4, 0.5f, 10));
			Click();
			foreach (Vector3 v in Block.flatDirection9Vs) {
				Assert.NotNull(Drawn(new Vector3(4, 1, 10) + v));
			}
			Assert.Equal(256 + 10, uc.blocks.Count);
			Assert.Null(uc.chunkManager.getChunkContaining(new Vector3(-1, 1, 8)));
			Assert.False(uc.canEditBlockAt(new Vector3(16, 1, 8)));
		}

		// W walks the player on foot off its spawn, 6 m a second.
		[Fact]
		public void TheClientWalksByItsKeys() {
			Enter();
			Host.Hold("w");
			Host.Run(60);
			Host.Release("w");
			Host.Run(10);
			Assert.InRange(Game.s.client.tf.position.z, 8.5f, 9.5f);
		}

		[Fact]
		public void AHeatedBlockMeltsAndTheBlocksItHeldFall() {
			Enter();
			for (int y = 1; y <= 3; y++) {
				Add(11, y, 8);
			}
			Add(12, 3, 8);
			Add(13, 3, 8);
			Host.Press("2");
			Aim(new Vector3(11, 3, 7.5f));
			Host.Hold(KeyCode.Mouse1);
			Host.Run(30);
			Assert.InRange(uc.getBlockAt(new Vector3(11, 3, 8)).temperature, 400, 999);
			Host.Run(40);
			Host.Release(KeyCode.Mouse1);
			Assert.Null(uc.getBlockAt(new Vector3(11, 3, 8)));
			Assert.NotNull(uc.getBlockAt(new Vector3(11, 2, 8)));
			Assert.Null(uc.getBlockAt(new Vector3(12, 3, 8)));
			Assert.Null(uc.getBlockAt(new Vector3(13, 3, 8)));
			Host.Run(60);
			Assert.Equal(2, Host.FindAll<Rigidbody>().Count(r => r.GetComponent<BlockObj>() && !r.isKinematic && r.transform.position.y < 1.1f));
			Assert.Null(Drawn(new Vector3(12, 3, 8)));
		}

		[Fact]
		public void ABlockUpToFourStepsFromTheGroundHoldsAndTheFifthFalls() {
			Enter();
			Add(4, 1, 10);
			Add(4, 2, 10);
			for (int x = 5; x <= 8; x++) {
				Assert.NotNull(Add(x, 2, 10));
			}
			Assert.Null(Add(9, 2, 10));
			Assert.Single(Host.FindAll<Rigidbody>(), r => r.GetComponent<BlockObj>() && r.transform.position.x == 9);
		}

		[Fact]
		public void SculptingChangesTheDensityWhereAimed() {
			Enter();
			Vector3 at = new Vector3(8, 0, 11);
			Aim(at + new Vector3(0, 0.5f, 0));
			float ground = 0.5f;
			Host.Hold(KeyCode.Mouse0);
			Host.Run(10);
			Host.Release(KeyCode.Mouse0);
			float up = uc.getMarchingDensityAt(at);
			Assert.InRange(up, ground + 0.01f, ground + 1);
			Assert.Equal(-999999, uc.getMarchingDensityAt(new Vector3(8, 0, 15)));
			Host.Hold(KeyCode.Mouse1);
			Host.Run(10);
			Host.Release(KeyCode.Mouse1);
			Assert.True(uc.getMarchingDensityAt(at) < up);
			Host.Press("g");
			Host.Step();
			Assert.True(uc.getMarchingDensityAt(at) < -5);
			Host.Hold("f");
			Host.Run(30);
			Host.Release("f");
			Assert.InRange(uc.getMarchingDensityAt(at), 0.3f, 0.5f);
		}

		// The ground raised under the player lifts it and is aimed at ("Renvofen"); flatten levels the hill, a crater lowers it.
		[Fact]
		public void SculptedGroundIsStoodOnAndAimedAt() {
			Enter();
			Aim(new Vector3(8, 0.5f, 3));
			Host.Hold(KeyCode.Mouse0);
			Host.Run(60);
			Host.Release(KeyCode.Mouse0);
			Assert.InRange(Game.s.client.tf.position.y, 2, 3);
			Transform cam = Camera.main.transform;
			Physics.Raycast(cam.position, cam.forward, out RaycastHit hit);
			Assert.Equal("Renvofen", hit.collider.tag);
			Assert.True(Top(9, 3) < hit.point.y - 0.1f);
			Host.Hold("f");
			Host.Run(30);
			Host.Release("f");
			Assert.InRange(Top(9, 3), hit.point.y - 0.02f, hit.point.y + 0.02f);
			Host.Press("g");
			Host.Run(30);
			Assert.InRange(Game.s.client.tf.position.y, 1.4f, 1.6f);
		}
		static float Top(float x, float z) {
			Physics.Raycast(new Vector3(x, 10, z), Vector3.down, out RaycastHit hit);
			return hit.point.y;
		}

		// A seat with a cube on it and wheels set on both sides (aimed at the faces of two cubes two cells out) becomes a car
		// when B is pressed in the seat's entry sphere; the car is blueprint 0, which places a new seat of its own; E enters
		// the car, which puts the build tools away, and W drives it off the block world.
		[Fact]
		public void BlocksWithASeatAndWheelsBecomeACarThatIsDriven() {
			Enter();
			Add(8, 1, 5, BlockType.driver);
			Add(8, 2, 5);
			Add(5, 1, 5);
			Add(11, 1, 5);
			Host.Press("4");
			Aim(new Vector3(5.5f, 1, 5));
			Click();
			Aim(new Vector3(10.5f, 1, 5));
			Click();
			Host.Press("b");
			Host.Step();
			mgCar car = Host.FindAll<mgCar>().Single(c => c.isBuilt);
			Assert.True(car.isUniCar);
			Assert.Equal("Car", car.name);
			Assert.Equal(2, car.GetComponentsInChildren<SuperWheel>().Length);
			Assert.Single(car.transform.Find("Body").GetComponentsInChildren<BlockObj>());
			Assert.Null(uc.getBlockAt(new Vector3(8, 2, 5)));
			Assert.NotNull(uc.getBlockAt(new Vector3(5, 1, 5)));
			Assert.Contains(JsonUtility.FromJson<Blueprint>(PlayerPrefs.GetString("blueprint0")).blocks, b => b.type == BlockType.driver && b.pos == Vector3.zero);

			Host.Press("5");
			Aim(new Vector3(4, 0.5f, 11));
			Click();
			Assert.Equal(BlockType.driver, uc.getBlockAt(new Vector3(4, 1, 11)).type);
			Assert.Equal(BlockType.wheel, uc.getBlockAt(new Vector3(3, 1, 11)).type);
			// The test terrain that the car is driven on comes out when the car is entered.
			GameObject testTerrain = GameObject.Find("testTerrain");
			testTerrain.SetActive(false);
			Host.Press("e");
			Host.Step();
			Assert.Same(car, Game.s.client.drivingCar);
			Assert.True(testTerrain.activeSelf);
			Assert.Null(GameObject.Find("UniCanvas"));
			Host.Hold("w");
			Host.Run(120);
			Assert.True(car.tf.position.z > 20);
		}

		[Fact]
		public void ABlueprintIsSavedAndPlacedAgain() {
			Enter();
			Add(3, 1, 9);
			Add(4, 1, 9);
			Add(4, 2, 9);
			Host.Press("b");
			Host.Run(2);
			Assert.Null(uc.getBlockAt(new Vector3(4, 2, 9)));
			Assert.Equal(3, GameObject.Find("Blueprint").GetComponentsInChildren<BlockObj>().Length);
			Assert.Contains("5:blueprint 0", UIHost.Texts());
			// A look at blueprint 0's ghost leaves the next build to be saved as blueprint 1.
			Add(2, 1, 3);
			Add(2, 1, 4);
			Host.Press("5");
			Host.Step();
			Host.Press("2");
			Host.Step();
			Host.Press("b");
			Host.Run(2);
			Assert.Equal(2, JsonUtility.FromJson<Blueprint>(PlayerPrefs.GetString("blueprint1")).blocks.Count);
			Host.Press("5");
			Host.Step();
			Assert.Equal(256, uc.blocks.Count);
			Aim(new Vector3(10, 0.5f, 12));
			Click();
			Assert.Equal(new[] { new Vector3(10, 1, 12), new Vector3(11, 1, 12), new Vector3(11, 2, 12) },
				uc.blocks.Values.Where(b => b.isPlayerCreated).Select(b => b.pos).OrderBy(v => v.x).ThenBy(v => v.y));
		}

		// A blueprint saved with a seat, placed again, takes the place of the seat standing in the world.
		[Fact]
		public void ABlueprintsDriverSeatReplacesTheOneInTheWorld() {
			Enter();
			Add(12, 1, 12);
			Add(12, 1, 13, BlockType.driver);
			Host.Press("b");
			Host.Run(2);
			Block seat = Add(4, 1, 10, BlockType.driver);
			Transform seatObj = uc.uniPlayer.curDriverBlock;
			Host.Press("5");
			Aim(new Vector3(10, 0.5f, 10));
			Click();
			Assert.DoesNotContain(seat, uc.blocks.Values);
			Assert.False(seatObj);
			Assert.Equal(new Vector3(10, 1, 11), uc.uniPlayer.curDriverBlock.position);
			// Placed at the world's edge, the seat stands past its last chunk.
			Aim(new Vector3(15, 0.5f, 15));
			Click();
			Assert.Equal(new Vector3(15, 1, 16), uc.uniPlayer.curDriverBlock.position);
		}
	}
}
