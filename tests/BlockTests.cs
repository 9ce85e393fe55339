using System.Linq;
using Renvofen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// Block building: blocks placed on the grid into their chunk, support and falling, heat, terrain density,
	// blueprints and cars from blocks.
	public class BlockTests : GameTest {
		UniCraft uc;

		// A one-chunk block world with ground at y=0 and the client standing at (8, 1.5, 8) in edit mode, its tools:
		// 1 terraform, 2 cube, 3 driver seat, 4 wheel. The prefabs are blank cubes on the build layer. (The example has no
		// block map yet: it comes with the map scenes.)
		void World() {
			Host.RegisterScene("Blocks", () => {
				int layer = LayerMask.NameToLayer("UniShape");
				new GameObject("GameData").AddComponent<GameData>();
				GameObject player = Example.Scenes.Obj("Player", null, new Vector3(8, 1.5f, 8));
				player.AddComponent<Rigidbody>().isKinematic = true;
				player.AddComponent<CapsuleCollider>();
				player.AddComponent<Driver>();
				Example.Scenes.MainCamera(new Vector3(8, 2.1f, 8)).transform.SetParent(player.transform, true);
				Game game = new GameObject("Game").AddComponent<Game>();
				game.isPlayLevel = true;
				GameObject[] prefabs = new GameObject[14];
				prefabs[(int)BlockType.cube - 1] = BlockPrefab("Cube", BlockType.cube, layer, null);
				prefabs[(int)BlockType.wheel - 1] = BlockPrefab("Wheel", BlockType.wheel, layer, g => g.AddComponent<SuperWheel>());
				prefabs[(int)BlockType.driver - 1] = BlockPrefab("Driver", BlockType.driver, layer, g => {
					g.AddComponent<Rigidbody>();
					g.AddComponent<mgCar>();
					SphereCollider entry = Example.Scenes.Obj("EntrySphere", g.transform).AddComponent<SphereCollider>();
					entry.isTrigger = true;
					entry.radius = 3;
					entry.enabled = false;
				});
				prefabs[(int)BlockType.terraform - 1] = BlockPrefab("Terraform", BlockType.terraform, layer, null);
				UniCanvas bar = new GameObject("UniCanvas").AddComponent<UniCanvas>();
				bar.slotTxts = Enumerable.Range(1, 10).Select(i => Example.Scenes.Txt("Slot" + i, bar.transform)).ToArray();
				UniPlayer up = player.AddComponent<UniPlayer>();
				up.startInventoryBlocks = new[] { BlockType.terraform, BlockType.cube, BlockType.driver, BlockType.wheel }.Select(t => prefabs[(int)t - 1].GetComponent<BlockObj>()).ToList();
				up.rayFX = new GameObject("RayFX");
				up.rayFX.SetActive(false);
				up.toolGhostMat = new Material(Shader.Find("Standard"));
				game.client = player.AddComponent<Player>();
				GameObject world = new GameObject("World");
				world.AddComponent<ChunkManager>();
				uc = world.AddComponent<UniCraft>();
				uc.worldSizeLimit = 1;
				uc.blockPrefabs = prefabs;
				world.AddComponent<BlockStateManager>();
				new GameObject("TerraGen").AddComponent<TerraGen>();
			});
			Host.LoadScene("Blocks");
			Host.SetMouse(Screen.width / 2f, Screen.height / 2f);
			Host.Run(2);
		}
		static GameObject BlockPrefab(string name, BlockType type, int layer, System.Action<GameObject> more) => Host.Prefab(name, g => {
			g.AddComponent<BoxCollider>();
			g.AddComponent<MeshRenderer>();
			g.AddComponent<BlockObj>().type = type;
			g.layer = layer;
			more?.Invoke(g);
		});

		// The camera looks at a world point; the next frame aims there.
		static void Aim(Vector3 at) {
			Camera.main.transform.LookAt(at);
			Host.Step();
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
			World();
			Assert.Contains("[1:terraform]", UIHost.Texts());
			Host.Press("2");
			Aim(new Vector3(8, 0.5f, 10));
			Host.Scroll(1);
			Host.Step();
			Click();
			Vector3 at = new Vector3(8, 1, 10);
			Assert.Equal(BlockType.cube, uc.getBlockAt(at).type);
			Assert.Equal(1, uc.getBlockAt(at).rot);
			Assert.Same(uc.getBlockAt(at), uc.chunkManager.getChunkContaining(at).blocks[at]);
			Assert.True(Block.RotationTypes[1] == Drawn(at).transform.rotation);

			uc.uniPlayer.quantizeGrid = 2;
			Aim(new Vector3(4, 0.5f, 12));
			Click();
			foreach (Vector3 v in Block.flatDirection9Vs) {
				Assert.NotNull(Drawn(new Vector3(4, 1, 12) + v));
			}
			Assert.Equal(256 + 10, uc.blocks.Count);
			Assert.Null(uc.chunkManager.getChunkContaining(new Vector3(-1, 1, 8)));
			Assert.False(uc.canEditBlockAt(new Vector3(16, 1, 8)));
		}

		[Fact]
		public void AHeatedBlockMeltsAndTheBlocksItHeldFall() {
			World();
			for (int y = 1; y <= 3; y++) {
				Add(4, y, 12);
			}
			Add(5, 3, 12);
			Add(6, 3, 12);
			Host.Press("2");
			Aim(new Vector3(4, 3, 11.5f));
			Host.Hold(KeyCode.Mouse1);
			Host.Run(30);
			Assert.InRange(uc.getBlockAt(new Vector3(4, 3, 12)).temperature, 400, 999);
			Host.Run(40);
			Host.Release(KeyCode.Mouse1);
			Assert.Null(uc.getBlockAt(new Vector3(4, 3, 12)));
			Assert.NotNull(uc.getBlockAt(new Vector3(4, 2, 12)));
			Assert.Null(uc.getBlockAt(new Vector3(5, 3, 12)));
			Assert.Null(uc.getBlockAt(new Vector3(6, 3, 12)));
			Host.Run(60);
			Assert.Equal(2, Host.FindAll<Rigidbody>().Count(r => r.GetComponent<BlockObj>() && !r.isKinematic && r.transform.position.y < 1.1f));
			Assert.Null(Drawn(new Vector3(5, 3, 12)));
		}

		[Fact]
		public void ABlockUpToFourStepsFromTheGroundHoldsAndTheFifthFalls() {
			World();
			Add(4, 1, 4);
			Add(4, 2, 4);
			for (int x = 5; x <= 8; x++) {
				Assert.NotNull(Add(x, 2, 4));
			}
			Assert.Null(Add(9, 2, 4));
			Assert.Single(Host.FindAll<Rigidbody>(), r => r.GetComponent<BlockObj>() && r.transform.position.x == 9);
		}

		[Fact]
		public void SculptingChangesTheDensityWhereAimed() {
			World();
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

		[Fact]
		public void ABlueprintIsSavedPlacedAgainAndErased() {
			World();
			Add(3, 1, 3);
			Add(4, 1, 3);
			Add(4, 2, 3);
			Host.Press("b");
			Host.Run(2);
			Assert.Null(uc.getBlockAt(new Vector3(4, 2, 3)));
			Assert.Equal(3, GameObject.Find("Blueprint").GetComponentsInChildren<BlockObj>().Length);
			Assert.Contains("5:blueprint 0", UIHost.Texts());
			Host.Press("5");
			Host.Step();
			Assert.Equal(256, uc.blocks.Count);
			Aim(new Vector3(10, 0.5f, 12));
			Click();
			Assert.Equal(new[] { new Vector3(10, 1, 12), new Vector3(11, 1, 12), new Vector3(11, 2, 12) },
				uc.blocks.Values.Where(b => b.isPlayerCreated).Select(b => b.pos).OrderBy(v => v.x).ThenBy(v => v.y));
			uc.blueprintManager.eraseAllBlueprints();
			Assert.DoesNotContain("5:blueprint 0", UIHost.Texts());
			Assert.Equal("", PlayerPrefs.GetString("blueprint0"));
		}

		[Fact]
		public void ABlueprintsDriverSeatReplacesTheOneInTheWorld() {
			World();
			Add(12, 1, 12);
			Add(12, 1, 13, BlockType.driver);
			Host.Press("b");
			Host.Run(2);
			Host.LoadScene("Blocks");
			Host.Run(2);
			Block seat = Add(4, 1, 10, BlockType.driver);
			Host.Press("5");
			Aim(new Vector3(10, 0.5f, 12));
			Click();
			Assert.DoesNotContain(seat, uc.blocks.Values);
			Assert.Equal(new Vector3(10, 1, 13), uc.uniPlayer.curDriverBlock.position);
			Assert.Single(Host.FindAll<mgCar>());
		}

		[Fact]
		public void BlocksWithADriverSeatBecomeACar() {
			World();
			Add(8, 1, 5);
			Add(7, 1, 5);
			Add(8, 1, 6, BlockType.driver);
			Block wheel = new Block(1, BlockType.wheel);
			uc.addBlock(new Vector3(9, 1, 5), Quaternion.identity, ref wheel, true, false);
			Host.Run(2);
			Host.Press("b");
			Host.Step();
			mgCar car = uc.uniPlayer.curDriverBlock.GetComponent<mgCar>();
			Assert.True(car.isUniCar && car.isBuilt);
			Assert.Equal("Car", car.name);
			Assert.Equal(4, car.transform.position.y);
			Assert.Equal(2, car.transform.Find("Body").GetComponentsInChildren<BlockObj>().Length);
			Assert.Single(car.GetComponentsInChildren<SuperWheel>());
			Assert.Null(uc.getBlockAt(new Vector3(8, 1, 5)));
			Assert.Contains(JsonUtility.FromJson<Blueprint>(PlayerPrefs.GetString("blueprint0")).blocks, b => b.type == BlockType.driver && b.pos == Vector3.zero);
		}
	}
}
