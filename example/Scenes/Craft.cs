using System.Linq;
using Renvofen;
using UnityEngine;
using Zalritor;

namespace Example {
	// "Craft": the shared map with a block world of one chunk (x and z 0 to 15, ground blocks at y 0) inside its walls: UniCraft
	// with ChunkManager, BlockStateManager and TerraGen, the build tool bar (UniCanvas) and the bases at the world's two ends.
	// Players are on foot with their build tool (UniPlayer, kept by the client only) and a first-person view. Tools: 1 terraform,
	// 2 cube, 3 driver seat (a car that takes the wheels when built), 4 wheel. The map's wide ground is the test terrain a built
	// car drives on; CraftReadout shows the block world.
	public static partial class Scenes {
		static void RegisterCraft() {
			Host.RegisterScene("Craft", () => Map(PlayMode.Arena, ArenaMode.TeamDeathMatch, false, typeof(GameManager), Craft));
		}

		static void Craft() {
			GameObject.Find("Ground").name = "testTerrain";
			GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Plane);
			floor.name = "uniGround";
			floor.transform.position = new Vector3(7.5f, -0.5f, 7.5f);
			floor.transform.localScale = new Vector3(1.6f, 1, 1.6f);
			foreach (var (team, z) in new[] { ("red", 3), ("blue", 12) }) {
				Transform b = GameObject.Find("BaseTeam-" + team).transform;
				b.position = new Vector3(8, 0, z);
				b.Find("Spawn").rotation = Quaternion.LookRotation(new Vector3(0, 0, 8 - z));
			}

			GameObject[] prefabs = new GameObject[(int)BlockType.terraform];
			prefabs[(int)BlockType.cube - 1] = BlockPrefab("Cube", BlockType.cube, g => g.AddComponent<BoxCollider>());
			prefabs[(int)BlockType.wheel - 1] = BlockPrefab("Wheel", BlockType.wheel, g => {
				g.AddComponent<WheelCollider>();
				g.AddComponent<SuperWheel>();
			});
			prefabs[(int)BlockType.driver - 1] = BlockPrefab("DriverSeat", BlockType.driver, g => {
				g.AddComponent<BoxCollider>();
				g.AddComponent<Rigidbody>();
				g.AddComponent<mgCar>();
				g.AddComponent<OffroadCarController>();
				SphereCollider entry = Obj("EntrySphere", g.transform).AddComponent<SphereCollider>();
				entry.isTrigger = true;
				entry.radius = 3;
				entry.enabled = false;
			});
			prefabs[(int)BlockType.terraform - 1] = BlockPrefab("Terraform", BlockType.terraform, null);

			GameObject world = Obj("UniCraft");
			world.AddComponent<ChunkManager>();
			UniCraft uc = world.AddComponent<UniCraft>();
			world.AddComponent<BlockStateManager>();
			uc.worldSizeLimit = 1;
			uc.blockPrefabs = prefabs;
			Obj("TerraGen").AddComponent<TerraGen>();

			Transform canvas = GameObject.Find("CanvasGame").transform;
			UniCanvas bar = Obj("UniCanvas", canvas).AddComponent<UniCanvas>();
			bar.slotTxts = Enumerable.Range(1, 10).Select(i => Txt("Slot" + i, bar.transform)).ToArray();
			bar.gameObject.SetActive(false);
			uc.canvas = bar.gameObject;
			GameObject.Find("Game").GetComponent<GameManager>().playerPrefab = Prefab("CraftPlayer", p => {
				p.AddComponent<PhotonView>();
				p.AddComponent<mgNetPlayer>();
				p.AddComponent<Rigidbody>();
				p.AddComponent<CapsuleCollider>();
				p.AddComponent<mgRigidbodyFirstPersonController>();
				p.AddComponent<mgSoldier>();
				p.AddComponent<Driver>();
				UniPlayer up = p.AddComponent<UniPlayer>();
				up.editMode = false;
				up.startInventoryBlocks = new[] { BlockType.terraform, BlockType.cube, BlockType.driver, BlockType.wheel }
					.Select(t => prefabs[(int)t - 1].GetComponent<BlockObj>()).ToList();
				up.rayFX = Obj("RayFX", p.transform);
				up.rayFX.SetActive(false);
				up.toolGhostMat = new Material(Shader.Find("Standard"));
				p.AddComponent<MouseLook>();
			});

			CraftReadout r = canvas.gameObject.AddComponent<CraftReadout>();
			r.aim = Txt("CraftAim", canvas);
			r.blocks = Txt("CraftBlocks", canvas);
			r.terrain = Txt("CraftTerrain", canvas);
			r.car = Txt("CraftCar", canvas);
		}

		// A block's prefab on the build layer, a blank placeholder.
		static GameObject BlockPrefab(string name, BlockType type, System.Action<GameObject> more) => Prefab(name, g => {
			g.layer = LayerMask.NameToLayer("UniShape");
			g.AddComponent<MeshRenderer>();
			g.AddComponent<BlockObj>().type = type;
			more?.Invoke(g);
		});
	}

	// The first-person view of a player on foot (Standard Assets' MouseLook in Unity, the engine's part): for the client's
	// player it locks the cursor, holds the main camera at the head and turns it with the mouse's moves (across: around, up and
	// down: up and down). In a car the cursor is free again.
	public class MouseLook : MonoBehaviour {
		public float sensitivity = 1, height = 0.6f;
		float yaw, pitch;

		void LateUpdate() {
			Player p = GetComponent<Player>();
			if (!p.isClient) {
				return;
			}
			Cursor.lockState = p.isInCar ? CursorLockMode.None : CursorLockMode.Locked;
			if (p.isInCar) {
				return;
			}
			yaw += Input.GetAxis("Mouse X") * sensitivity;
			pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * sensitivity, -90, 90);
			Camera.main.transform.position = transform.position + Vector3.up * height;
			Camera.main.transform.rotation = transform.rotation * Quaternion.Euler(pitch, yaw, 0);
		}
	}
}
