/*
 * Runs the local player's build and terraform mode in a play level. Awake and init remove the
 * component unless the level is playable and the attached Player is the game's client. setEditMode
 * then builds the tool inventory from startInventoryBlocks, creates an anchor transform and
 * selects slot 1. Each Update, stepEditMode reads keys and mouse, sculpts terrain through TerraGen
 * when that generator is active, and casts a camera ray to place a tool ghost on a rounded grid
 * cell. On click it adds blocks through UniCraft. FixedUpdate eases the ghost toward the anchor
 * and records the velocity that rayCheckFooting restores after a freeze.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zalritor;

namespace Renvofen {
	public class UniPlayer : MonoBehaviour {
		/// <summary>
		/// Both events fire at the end of every setEditMode call: OnStartedCrafting when edit mode
		/// ends up on, OnStoppedCrafting otherwise.
		/// </summary>
		[System.NonSerialized] public UnityEvent OnStartedCrafting = new UnityEvent();	
		[System.NonSerialized] public UnityEvent OnStoppedCrafting = new UnityEvent();	
		public bool editMode = true;
		public float toolRadius = 2f;
		public float toolStrength = 1f;
		/// <summary>
		/// At 2, aim positions snap x and z to even numbers, the ghost is scaled 2 on x and z, and
		/// one click adds a block at each offset in Block.flatDirection9Vs.
		/// </summary>
		[Range(1,2)]
		public int quantizeGrid = 1;
		/// <summary>
		/// Alpha of the shared ghost material: white while canAttach allows placement, red
		/// otherwise.
		/// </summary>
		float toolGhostAlpha = 0.45f;
		public int aimRayDist = 64;
		/// <summary>
		/// Last rotation applied to a rotatable block; it is reused when the aimed surface's normal
		/// has a vertical component.
		/// </summary>
		private int prevRotationNum = 1;
		/// <summary>
		/// A change in either the aimed cell or the hit normal since the last frame resets
		/// curRotationNum to 0, so the rotation is chosen anew.
		/// </summary>
		private Vector3 prevToolPosition = Vector3.zero;
		private Vector3 prevHitNorm = Vector3.zero;
		/// <summary>
		/// Set only when TerraGen.s exists and is active; it gates the scroll radius, the sculpting
		/// keys and the "Renvofen" tag check.
		/// </summary>
		private bool renvofenMode = false;

		/// <summary>
		/// x and z are rounded and y is floored, e.g. (3.6, 2.9, -1.4) becomes (4, 2, -1); used to
		/// decide whether a new block is close enough to push the player.
		/// </summary>
		[HideInInspector] public Vector3 playerGridPos = Vector3.zero;
		public int3 inChunkPos = new int3(0,0,0);

		public List<BlockObj> startInventoryBlocks;

		/// <summary>
		/// Sizes toolInventory and bounds the Ctrl+scroll wraparound.
		/// </summary>
		[HideInInspector] public int maxInventory = 10;
		[HideInInspector] public BlockType[] startInventoryTypes;
		[HideInInspector] public UniTool[] toolInventory;

		/// <summary>
		/// Slots are 1-based; the array index is curToolSlotNum-1.
		/// </summary>
		private int curToolSlotNum = 1;
		private GameObject toolGhost;
		public Material toolGhostMat;
		private Renderer toolGhostRenderer;

		[HideInInspector] public BlockType curBlockType;
		/// <summary>
		/// 0 means no rotation chosen yet; 1..RotationTypes.Length selects
		/// RotationTypes[curRotationNum-1].
		/// </summary>
		[HideInInspector] public int curRotationNum;
		[HideInInspector] public Vector3 curToolGhostOffsetPos = Vector3.zero;
		/// <summary>
		/// Position and velocity from the last frame that was not frozen; rayCheckFooting restores
		/// them.
		/// </summary>
		private Vector3 prevPos;
		private Vector3 prevVel = Vector3.zero;
		private Transform tf;
		private Rigidbody rb;
		private Driver driver;
		private Transform toolPosTF;

		private Transform camTF;
		private Camera cam;
		[HideInInspector] public Transform curDriverBlock;
		private bool uniMenuOpen = false;

		/// <summary>
		/// Single-bit mask: the uniShapeLayer in edit mode, "Ground" otherwise. Both the footing
		/// rays and the aim ray use it.
		/// </summary>
		private int layerMask;
		/// <summary>
		/// Distance from the transform down to the collider bottom: half the capsule height, or the
		/// sphere radius.
		/// </summary>
		private float halfColliderHeight;
		private bool isFrozen = false;

		[HideInInspector] public bool isSculpting = false;

		public GameObject rayFX;

		private UniCraft uc;
		private UniCanvas uniCanvas;
		private TerraGen terraGen;
		private Text txtPressKey;

		Game g;

		/// <summary>
		/// Destroy takes effect only at the end of the frame, so the early return keeps a non-play
		/// level from caching anything.
		/// </summary>
		void Awake () {
			g = Game.s;
			if(!g.isPlayLevel) {
				Destroy(this);
				return;
			}
			uc = FindObjectOfType<UniCraft>();
			uniCanvas = FindObjectOfType<UniCanvas>();
			
			tf = transform;
			rb = GetComponent<Rigidbody>();
			driver = GetComponent<Driver>();

			cam = Camera.main;
			camTF = cam.transform;
		}

		void Start () {
			if(CanvasGame.s) {
				txtPressKey = CanvasGame.s.tInfoCenter;
			}
			init();	//the networked player spawns after UniCraft.Start, and is the client once Player.init ran
		}

		/// <summary>
		/// Chunk that held the player at the last stepEditMode, or null; updateToolGhost and
		/// buildBlueprint collapse it.
		/// </summary>
		Chunk inChunk;

		/// <summary>
		/// Keeps the component only on the client's own Player, registers it with UniCraft, then
		/// applies the inspector's editMode value.
		/// </summary>
		public void init () {
			if(g.client != GetComponent<Player>()) {
				Destroy(this);
				return;
			}
			uc.uniPlayer = this;
			terraGen = TerraGen.s;
			if(terraGen != null && terraGen.isActiveAndEnabled) {
				renvofenMode = true;
			}
			setEditMode(editMode);
		}

		/// <summary>
		/// Order matters when switching on: startInventoryTypes feeds updateInventory, and
		/// selectTool needs both toolInventory and toolPosTF, because updateToolGhost writes to the
		/// anchor.
		/// </summary>
		public void setEditMode (bool active) {
			editMode = active;
			if(uniCanvas != null)
			uniCanvas.gameObject.SetActive(active);
			if(toolGhost)
			toolGhost.SetActive(active);
			if(active) {
				if(tf.GetComponent<CapsuleCollider>()) {
					halfColliderHeight = tf.GetComponent<CapsuleCollider>().height * 0.5f;
				} else
				if(tf.GetComponent<SphereCollider>()) {
					halfColliderHeight = tf.GetComponent<SphereCollider>().radius;
				}
				// Slot order follows startInventoryBlocks: its first entry becomes slot 1.
				int i = 0;
				startInventoryTypes = new BlockType[startInventoryBlocks.Count];
				foreach (BlockObj _block in startInventoryBlocks) {
					startInventoryTypes[i] = _block.type;
					i++;
				}
				// A new anchor transform replaces the last one each time edit mode is switched on. The
				// ghost eases toward it in FixedUpdate.
				if (toolPosTF) {
					Destroy(toolPosTF.gameObject);
				}
				toolPosTF = new GameObject().transform;
				toolPosTF.name = "ptf";
				toolPosTF.rotation = Block.RotationTypes[0];
				// The local position survives the reparent, so the effect keeps the same offset it
				// had from its old parent, now relative to the camera.
				Vector3 pos = rayFX.transform.localPosition;
				rayFX.transform.parent = camTF;
				rayFX.transform.localPosition = pos;
				rayFX.transform.localRotation = Quaternion.identity;
				updateInventory();
				// If slot 1 is empty, selectTool returns early and the type stays none.
				curBlockType = BlockType.none;
				selectTool(1);
				prevPos = tf.position;
				// For example, layer 8 gives mask 256.
				layerMask = 1<<LayerMask.NameToLayer(GameData.s.settings.uniShapeLayer);
			} else {
				layerMask = 1<<LayerMask.NameToLayer("Ground");
				print("layerMask=Ground");
			}
			if(editMode)
				OnStartedCrafting.Invoke();
			else
				OnStoppedCrafting.Invoke();
		}

		/// <summary>
		/// Rebuilds toolInventory with maxInventory empty slots and fills them in order with the
		/// start types. Start types beyond maxInventory are dropped, because addToInventory returns
		/// false once every slot is full.
		/// </summary>
		public void updateInventory () {
			uniCanvas.init();
			toolInventory = new UniTool[maxInventory];
			for (int i = 0; i < startInventoryTypes.Length; i++) {
				addToInventory(new UniTool(startInventoryTypes[i]));
			}
			uc.blueprintManager.loadBlueprints();
		}

		/// <summary>
		/// Rebuilds the ghost for curBlockType, destroying the previous one first.
		/// </summary>
		private void updateToolGhost () {
			Destroy(toolGhost);
			if(curBlockType == BlockType.blueprint) {
				// Blueprint ghosts are made by building the slot's blueprint at the origin and
				// collapsing inChunk into an empty holder.
				int ID = toolInventory[curToolSlotNum-1].ID;
				toolGhost = new GameObject("blueprint-"+ID);
				uc.blueprintManager.makeBlueprint(ID, Vector3.zero, uc, false);
				uc.chunkCollapseToPrefab(inChunk, toolGhost.transform, UniCraft.ChunkfabType.ToolGhost, false);
				toolGhost.transform.GetChild(0).localPosition = curToolGhostOffsetPos;
			} else {
				// Prefabs are indexed by enum value minus one, so a type with value 3 uses
				// blockPrefabs[2].
				print("updateToolGhost:  Instantiate Prefab: " + uc.blockPrefabs[(int)curBlockType-1].name);
				toolGhost = Instantiate(uc.blockPrefabs[(int)curBlockType-1], tf.position, Quaternion.identity);
				if(toolGhost.GetComponent<Collider>()) {
					toolGhost.GetComponent<Collider>().enabled = false;
				}
				if(toolGhost.GetComponent<Rigidbody>()) {
					toolGhost.GetComponent<Rigidbody>().isKinematic = true;
				}
			}
			
			toolGhostRenderer = toolGhost.GetComponent<Renderer>();
			if(toolGhostRenderer == null) {
				toolGhostRenderer = toolGhost.GetComponentInChildren<Renderer>();
				if(toolGhostRenderer) {
					toolGhostRenderer.material = toolGhostMat;
				}
			}
			// Every child renderer gets the ghost material and every child collider is disabled,
			// so the ghost neither blocks rays nor collides.
			foreach(Renderer r in toolGhost.GetComponentsInChildren<Renderer>()) {
				r.material = toolGhostMat;
			}
			foreach (Collider c in toolGhost.GetComponentsInChildren<Collider>()) {
				c.enabled = false;
			}
			if(quantizeGrid > 1) {
				toolGhost.transform.localScale = new Vector3(quantizeGrid, 1, quantizeGrid);
			}
			
			// Starting the anchor at the ghost's current pose keeps the FixedUpdate easing from
			// jumping.
			toolPosTF.position = toolGhost.transform.localPosition;
			toolPosTF.localRotation = toolGhost.transform.localRotation;
		}

		/// <summary>
		/// With an entry car, the chunk collapses into the car. Wheels found in the chunk
		/// containing curDriverBlock are moved under the car, so curDriverBlock must be set. The
		/// car is then initialised and lifted 3 units. Without a car, the chunk collapses into a
		/// new Blueprint object at inChunk's origin.
		/// </summary>
		private void buildBlueprint () {
			if(driver.entryCar) {
				print("buildBlueprint:entryCar: " + driver.entryCar.transform);
				uc.chunkCollapseToPrefab(inChunk, driver.entryCar.tf, UniCraft.ChunkfabType.Car, true);
				foreach(SuperWheel _wheel in uc.chunkManager.getChunkContaining(curDriverBlock.position).tf.GetComponentsInChildren<SuperWheel>()) {
					_wheel.transform.parent = driver.entryCar.tf;
				}
				driver.entryCar.init();
				driver.entryCar.transform.Translate(0, 3, 0);
			} else {
				
				Transform newBlueprint = new GameObject("Blueprint").transform;
				newBlueprint.parent = inChunk.transform;
				newBlueprint.transform.localPosition = Vector3.zero;
				uc.chunkCollapseToPrefab(inChunk, newBlueprint, UniCraft.ChunkfabType.Blueprint, true);
			}
			curDriverBlock = null;	//the seat went into the build: the next seat is a new one
			// Rebuilding the inventory also reloads blueprints through the blueprint manager.
			updateInventory();
		}

		public void enterCar () {
			Destroy(toolGhost);
			uniCanvas.enterCar();
			uc.startTestMode();
		}

		/// <summary>
		/// A slot is free when it is null or has blockType 0. Canvas icons use the 1-based slot
		/// number. The method returns false when no slot is free.
		/// </summary>
		public bool addToInventory(UniTool _uniTool) {
			for (int i = 0; i < toolInventory.Length; i++) {
				if(toolInventory[i] == null || toolInventory[i].blockType == 0) {
					toolInventory[i] = _uniTool;
					uniCanvas.insertToolIcon(i+1, _uniTool);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// keynum is 1-based and must lie within toolInventory; an empty slot leaves the current
		/// tool unchanged.
		/// </summary>
		private void selectTool(int keynum) {
			UniTool _newTool = toolInventory[keynum-1];
			if(_newTool == null || _newTool.blockType == 0) {
				print("Tool not available!");
				return;
			}
			curRotationNum = 0;
			uniCanvas.selectTool(keynum);
			curToolSlotNum = keynum;
			curBlockType = _newTool.blockType;
			updateToolGhost();
		}

		/// <summary>
		/// The downward ray starts 1 unit above the collider bottom. If it misses, a ray cast from
		/// far above the camera checks for geometry overhead. A hit lifts the player 1 unit per
		/// call and restores prevVel after a freeze. A miss pins the player at prevPos with zero
		/// velocity.
		/// </summary>
		private void rayCheckFooting () {
			Ray ray = new Ray(tf.position+Vector3.down*halfColliderHeight+Vector3.up, Vector3.down);
			RaycastHit hit = new RaycastHit();
			if(!Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
				//fall up
				Ray rayUp = new Ray(camTF.position+Vector3.up*999999f, Vector3.down);
				RaycastHit hitUp = new RaycastHit();
				if(Physics.Raycast(rayUp, out hitUp, Mathf.Infinity, layerMask)) {
					tf.Translate(Vector3.up);
					if(isFrozen) {
						isFrozen = false;
						print("UN-FREEZE 1");
						rb.velocity = prevVel;
					}
				} else {
					print("no geometry to place player!");
					rb.velocity = Vector3.zero;
					tf.position = prevPos;
					rb.position = prevPos;
					isFrozen = true;
					print("FREEZE");
				}
			} else
			if(isFrozen) {
				isFrozen = false;
				print("UN-FREEZE 2");
			}
		}

		void FixedUpdate () {
			if(uc == null)
				return;
			if(editMode) {
				// With a 0.02 s step the factor is 0.24, so the ghost closes about a quarter of
				// the remaining gap each step.
				toolGhost.transform.position = Vector3.Lerp(toolGhost.transform.position, toolPosTF.position, Time.deltaTime*12);
				toolGhost.transform.localRotation = Quaternion.Slerp(toolGhost.transform.localRotation, toolPosTF.localRotation, Time.deltaTime*12);
			}
			// While frozen, prevVel keeps its pre-freeze value for rayCheckFooting to restore.
			if(!isFrozen)
				prevVel = rb.velocity;
		}
			
		void Update () {
			// Tab is read before the UniCraft, pause and menu checks, so edit mode toggles even
			// when those checks return early.
			if(Input.GetKeyDown(KeyCode.Tab)) {
				setEditMode(!editMode);
			}
			if(uc == null)
				return;
			if(Zalritor.Game.s.pauseMenuVisible)
				return;
			if(uniMenuOpen)
				return;
			// Editor only: Shift+C erases all blueprints.
			if(Application.isEditor && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C)) {
				uc.blueprintManager.eraseAllBlueprints();
			}
			playerGridPos = new Vector3(tf.position.x, tf.position.y, tf.position.z);
			playerGridPos.x = Mathf.RoundToInt(playerGridPos.x);
			playerGridPos.y = Mathf.FloorToInt(playerGridPos.y);
			playerGridPos.z = Mathf.RoundToInt(playerGridPos.z);
			if(editMode) {
				stepEditMode();
			}
			if(!isFrozen)
				prevPos = tf.position;
		}

		void stepEditMode () {
			inChunk = uc.chunkManager.getChunkContaining(tf.position);
			if(inChunk != null) {
				inChunkPos = inChunk.pos;
			}
			#region scrollwheel tool radius
			// One scroll notch changes the radius by 0.25, e.g. 2 becomes 2.25, clamped to
			// 0.75..12. This applies only to slot 1.
			if(renvofenMode) {
				if(curToolSlotNum == 1) {
					if(Mathf.Abs(Input.mouseScrollDelta.y) != 0f) {
						toolRadius += Input.mouseScrollDelta.y * 0.25f;
						toolRadius = Mathf.Clamp(toolRadius, 0.75f, 12f);
					}
				}
			}
			#endregion
			isSculpting = false;
			#region tool keydown/mousedown/fire logic
			if(Input.anyKey) {
				// Holding T enables sculpting whatever tool is selected.
				bool terraRenvofenMode = Input.GetKey(KeyCode.T);
				if(renvofenMode) {
					if(terraRenvofenMode || curToolSlotNum == 1) {
						if(Input.GetMouseButton(0)) {
							isSculpting = true;
							Ray ray = cam.ScreenPointToRay(Input.mousePosition);
							RaycastHit hit;
							if(Physics.Raycast(ray, out hit)) {
								// The hit point is shifted by WorldMeshGenerator.offsetV before
								// TerraGen gets it. Strength times deltaTime makes toolStrength a
								// per-second rate.
								Vector3 newHitPos = hit.point-WorldMeshGenerator.offsetV;
								terraGen.addDensity(newHitPos, toolRadius, toolStrength*Time.deltaTime);
								// Adding density can bury the player, so footing is rechecked
								// after each addition.
								rayCheckFooting();
							}
						}
					}
					if(terraRenvofenMode || curToolSlotNum == 1) {
						if(Input.GetMouseButton(1)) {
							isSculpting = true;
							Ray ray = cam.ScreenPointToRay(Input.mousePosition);
							RaycastHit hit;
							if(Physics.Raycast(ray, out hit)) {
								Vector3 newHitPos = hit.point-WorldMeshGenerator.offsetV;
								terraGen.subtractDensity(newHitPos, toolRadius, toolStrength*Time.deltaTime);
							}
						}
					}
					// G digs once per press; F flattens every frame while held.
					if(Input.GetKeyDown(KeyCode.G)) {
						isSculpting = true;
						Ray ray = cam.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						if(Physics.Raycast(ray, out hit)) {
							Vector3 newHitPos = hit.point-WorldMeshGenerator.offsetV;
							terraGen.digCrater(newHitPos, toolRadius, 10f);
						}
					}
					if(Input.GetKey(KeyCode.F)) {
						isSculpting = true;
						Ray ray = cam.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						if(Physics.Raycast(ray, out hit)) {
							Vector3 newHitPos = hit.point-WorldMeshGenerator.offsetV;
							terraGen.flatten(newHitPos, toolRadius, 10f);
						}
					}
				}
				// Keys 1-9 choose slots 1-9 and 0 chooses slot 10, which exists only when
				// maxInventory is at least 10.
				for (int keynum = 1; keynum <= 10; keynum++) {
					string keyName = "" + keynum;
					if(keynum == 10) {
						keyName = "0";
					}
					if(Input.GetKeyDown(keyName)) {
						selectTool(keynum);
					}
				}
				if(!Game.s.client.isInCar && Input.GetKeyDown("b")) {
					buildBlueprint();
				}
				// Ctrl+scroll wraps around: with maxInventory 10, slot 10 plus one notch gives
				// slot 1.
				if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
					if(Mathf.Abs(Input.mouseScrollDelta.y) > 0f) {
						int _curToolSlotNum = curToolSlotNum;
						_curToolSlotNum += Mathf.RoundToInt(Input.mouseScrollDelta.y);
						if(_curToolSlotNum > maxInventory) {
							_curToolSlotNum = 1;
						} else if(_curToolSlotNum < 1) {
							_curToolSlotNum = maxInventory;
						}
						selectTool(_curToolSlotNum);
					}
						
				}
			}
			#endregion
			// While right mouse is held, rayFX is shown and the aim ray heats blocks instead of
			// placing them.
			if(Input.GetMouseButtonDown(1)) {
				rayFX.SetActive(true);
			} else
			if(Input.GetMouseButtonUp(1)) {
				rayFX.SetActive(false);
			}
			#region Raycast
			// Hidden every frame and shown again only when the aim ray finds a spot.
			toolGhost.SetActive(false);
			Ray ray1 = new Ray(camTF.position, camTF.forward);
			RaycastHit hit1 = new RaycastHit();
			if(Physics.Raycast(ray1, out hit1, aimRayDist, layerMask)) {
				if(curBlockType == BlockType.terraform) {
					toolPosTF.localPosition = hit1.point;
					toolGhost.SetActive(true);
					// The terraform ghost is a sphere-like marker scaled to toolRadius+1.
					float newToolRadius = toolRadius + 1;
					toolGhost.transform.localScale = new Vector3(newToolRadius, newToolRadius, newToolRadius);
				} else {
					// Moving half a unit along the normal lands in the empty cell. A hit at (2.3,
					// 1.0, 4.7) with normal up gives (2.3, 1.5, 4.7), which rounds to (2, 2, 5).
					// With quantizeGrid 2 it becomes (2, 2, 4).
					Vector3 possibleNewBlockPos = hit1.point + hit1.normal*0.5f;
					if(quantizeGrid > 1) {
						possibleNewBlockPos.x = (Mathf.RoundToInt(possibleNewBlockPos.x/quantizeGrid)*quantizeGrid);
						possibleNewBlockPos.z = (Mathf.RoundToInt(possibleNewBlockPos.z/quantizeGrid)*quantizeGrid);
					}
					possibleNewBlockPos.x = Mathf.RoundToInt(possibleNewBlockPos.x);
					possibleNewBlockPos.y = Mathf.RoundToInt(possibleNewBlockPos.y);
					possibleNewBlockPos.z = Mathf.RoundToInt(possibleNewBlockPos.z);

					// A wheel sits one more cell out along the normal.
					if(curBlockType == BlockType.wheel) {
						possibleNewBlockPos+=hit1.normal;
					}
					Vector3 useNormal = hit1.normal;
					Vector3 stareVector = Vector3.zero;
					bool isHittingRenvofen = false;
					Vector3 looksAtBlockPos = Vector3.zero;
					Block looksAtBlock=null;
					// Renvofen surfaces have no block under the hit. Elsewhere the block is found
					// 0.2 units into the surface.
					if(renvofenMode && hit1.collider.tag == "Renvofen") {
						isHittingRenvofen = true;
					} else {
						stareVector = -useNormal*0.2f;
						looksAtBlockPos = new int3(hit1.point + stareVector).v();
						looksAtBlock = uc.getSolidBlock(looksAtBlockPos);
					}
					if(rayFX.GetActive()) { 
						if(hit1.collider.tag != "Invincible") {
							if(isHittingRenvofen) {
								// The heat probe sits half a unit down, slightly into the surface
								// and along the ray. It samples nine flat offsets and retries one
								// layer up if none holds a block. Each found block gains
								// 1000*deltaTime temperature.
								Vector3 look1 = hit1.point + (Vector3.down*0.5f + -useNormal*0.2f + ray1.direction*0.2f);
								bool didHit = false;
								foreach(Vector3 stareOffset in Block.flatDirection9Vs) {
									Vector3 highlightLookAtBlockPos = new int3(look1 + stareOffset).v();
									looksAtBlock = uc.getSolidBlock(highlightLookAtBlockPos);
									if(looksAtBlock != null) {
										didHit = true;
										uc.blockStateManager.addTemperature(looksAtBlock, (1000f*Time.deltaTime));
									}
								}
								if(!didHit) {
									look1 += Vector3.up;
									foreach(Vector3 stareOffset in Block.flatDirection9Vs) {
										Vector3 highlightLookAtBlockPos = new int3(look1 + stareOffset).v();
										looksAtBlock = uc.getSolidBlock(highlightLookAtBlockPos);
										if(looksAtBlock != null) {
											didHit = true;
											uc.blockStateManager.addTemperature(looksAtBlock, (1000f*Time.deltaTime));
										}
									}
								}
							} else {
								if(looksAtBlock != null) {
									uc.blockStateManager.addTemperature(looksAtBlock, (1000f*Time.deltaTime));
								}
							}
						}
					} else {
						// The ghost is placed only when the target cell is empty.
						if(uc.getSolidBlock(possibleNewBlockPos) == null) {
							if(possibleNewBlockPos != prevToolPosition || prevHitNorm != hit1.normal) {
								curRotationNum = 0;
							} 
							// Scrolling cycles through 1..RotationTypes.Length and wraps at both
							// ends.
							if(Block.isRotatable(curBlockType) && Mathf.Abs(Input.mouseScrollDelta.y) > 0f) {
								curRotationNum += Mathf.RoundToInt(Input.mouseScrollDelta.y);
								if(curRotationNum > Block.RotationTypes.Length) {
									curRotationNum = 1;
								} else
								if(curRotationNum < 1) {
									curRotationNum = Block.RotationTypes.Length;
								}
								
							}
							if(curBlockType == BlockType.wheel) {
								toolPosTF.LookAt(toolPosTF.position + hit1.normal);
								toolPosTF.Rotate(0, 90, 0);
							} else
							if(Block.isRotatable(curBlockType)) {
								toolPosTF.LookAt(toolPosTF.position + hit1.normal);
								toolPosTF.Rotate(0, 90, 0);
								// An unset rotation reuses prevRotationNum on surfaces with a
								// vertical normal component. Otherwise it is derived from the
								// anchor turned to face the normal, plus one to make it 1-based.
								if(curRotationNum == 0) {
									if(hit1.normal.y != 0f) {
										curRotationNum = prevRotationNum;
									} else {
										curRotationNum = Block.getRotationNum(toolPosTF.localRotation)+1;
									}
								}
								if(curRotationNum > 0) {
									toolPosTF.localRotation = Block.RotationTypes[curRotationNum-1];
									prevRotationNum = curRotationNum;
								}
							} else {
								toolPosTF.localRotation = Quaternion.identity;
							}
							
							toolGhost.SetActive(true);
							toolPosTF.localPosition = possibleNewBlockPos;

							// When attachment is refused, the early return also skips updating
							// prevHitNorm and prevToolPosition for this frame.
							if(uc.canAttach(possibleNewBlockPos, curBlockType, hit1.normal, toolPosTF.transform.localRotation.eulerAngles, looksAtBlock)) {
								toolGhostMat.color =  new Color(1f,1f,1f,toolGhostAlpha);
							} else {
								toolGhostMat.color =  new Color(1f,0f,0f,toolGhostAlpha);
								return;
							}
							
							if(Input.GetMouseButtonDown(0)) {
							/* act */
								if(curBlockType == BlockType.blueprint) {
									uc.blueprintManager.makeBlueprint(toolInventory[curToolSlotNum -1].ID, possibleNewBlockPos, uc, true);
								} else {
									if(uc.canEditBlockAt(possibleNewBlockPos)) {
										bool isPhysical = true;
										bool redrawChunk = true;
										// Drivers and wheels are added without redrawing the
										// chunk.
										if(curBlockType == BlockType.driver
										|| curBlockType == BlockType.wheel) {
											redrawChunk = false;
										}
										if(quantizeGrid == 1) {
											Block newBlock = new Block(1, curBlockType);
											newBlock.isPlayerCreated = true;
											uc.addBlock(possibleNewBlockPos, toolPosTF.rotation, ref newBlock, isPhysical, redrawChunk);
										} else {
											foreach (Vector3 offsetDirection in Block.flatDirection9Vs) {
												Block newBlock = new Block(1, curBlockType);
												newBlock.isPlayerCreated = true;
												uc.addBlock(possibleNewBlockPos + offsetDirection, toolPosTF.rotation, ref newBlock, isPhysical, redrawChunk);
											}
										}
										// A block within 2 units of playerGridPos moves the player
										// one unit along the normal, in the space of
										// tf.root.parent. It also pushes with normal*mass*5, e.g.
										// a force of 5 for mass 1 and a unit normal.
										if((playerGridPos-possibleNewBlockPos).magnitude < 2f) {
											Vector3 pushback = hit1.normal*rb.mass*5;
											tf.Translate(hit1.normal, tf.root.parent);
											mgRigidbodyFirstPersonController mg = GetComponent<mgRigidbodyFirstPersonController>();
											if(mg) {
												mg.push(pushback);
											}
										}
									} else {
										toolGhostMat.color =  new Color(1f,0f,0f,toolGhostAlpha);
										return;
									}
							/* end act */
								}
							}
						}
					prevHitNorm = hit1.normal;
					}
				}
			} 
			#endregion
			prevToolPosition = toolPosTF.localPosition;
		}

	}

	/// <summary>
	/// One inventory slot. ID selects the blueprint for blueprint slots and is 0 with the
	/// single-argument constructor; blockType 0 marks the slot empty.
	/// </summary>
	public class UniTool {
		public BlockType blockType;
		public int ID;
		public UniTool() {}
		public UniTool(BlockType _blockType) {
			blockType = _blockType;
		}
		public UniTool(BlockType _blockType, int _ID) {
			blockType = _blockType;
			ID = _ID;
		}
	}

}
