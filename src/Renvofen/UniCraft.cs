using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Renvofen{
	public class UniCraft : MonoBehaviour {
		public static UniCraft s;
		public bool buildMeshes = true;
		public bool computeStructuralIntegrity=true;
		public int worldSizeLimit;	//0=no limit, world is infinite
		[HideInInspector]
		public bool worldIsInfinite;
		public bool terraGenSculptEnabled;
		public bool groundHasCubesOnly;
		[Tooltip("Generate landscape out of structural blocks?")]
		public bool generateBlockscape;
		[Tooltip("UI Canvas to activate on Awake()"), Space]
		public GameObject canvas;
		public Text[] dbTxts;

		public GameObject[] blockPrefabs;

		[HideInInspector]
		public Transform worldTF;
		[HideInInspector]
		public UniPlayer uniPlayer;

		public enum ChunkfabType { None, Blueprint, Car, ToolGhost }
		int cBlock;
	
		[HideInInspector]
		public Blueprint curBlueprint;
		[HideInInspector]
		public Blueprint nonPhysicalBlueprint; //for Tool Ghost
		[HideInInspector]
		public BlueprintManager blueprintManager;
		[HideInInspector]
		public BlockStateManager blockStateManager;
		[HideInInspector]
		public ChunkManager chunkManager;

		//TEMP: Blockscape
		#region Optimizations
		[Header("_Optimizations_"), Tooltip("Optimize: build ground blocks only on top surface?")]
		public bool buildSurfaceGroundOnly=true;
		public int heightResUnderSample=2;
		#endregion

		[HideInInspector]
		public bool isGeneratingWorld;
		[HideInInspector]
		public bool blueprintIsChangedFromOriginal;

		Transform wallsParent;

		void Awake(){
			s = this;
			chunkManager = ChunkManager.s;
			blocks = new Dictionary<Vector3, Block>();
			marchingDensities = new Dictionary<Vector3, float>();
			alteredHeights = new Dictionary<Vector2, int>();
			blueprintManager = new BlueprintManager(this);
			blockStateManager = gameObject.GetComponent<BlockStateManager>();
			curBlueprint = new Blueprint();
			nonPhysicalBlueprint = new Blueprint();
			uniPlayer = FindObjectOfType<UniPlayer>();
			allConnectedBlocks = new List<Block>();

			if (canvas) {
				canvas.SetActive(true);
			}
		}
		void Start () {
			worldTF= new GameObject("worldTF").transform;
			if (!TerraGen.s.enabled) {
				terraGenSculptEnabled = false;
			}
			if (worldSizeLimit == 0) {
				worldIsInfinite = true;
			} else {
				worldIsInfinite = false;
			}
			print("worldIsInfinite="+worldIsInfinite);
			if (!worldIsInfinite) {
				buildWalls();
			}
			chunkManager.init();
		}
		public void enableWalls (bool enable) {
			if (wallsParent) {
				wallsParent.gameObject.SetActive (enable);
			}
			System.Array.Find(FindObjectsOfType<GameObject>(true), g => g.name == "uniGround").SetActive(false);
		}
		void buildWalls () {
			bool isVisible = false;
			wallsParent = new GameObject("Bounds").transform;
			// Walls span worldSizeLimit chunks per side, centred on the origin, and stand two
			// units above the chunk height.
			float despawnZoneWidth = worldSizeLimit * Chunk.size;
			float height = TerraGen.s.chunkHeight + 2;
			GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
			wall.name = "wall-F";
			wall.transform.localScale = new Vector3(despawnZoneWidth, height, 1);
			wall.transform.position = new Vector3(0, height / 2, despawnZoneWidth / 2);
			wall.GetComponent<Renderer>().enabled = isVisible;
			wall.transform.parent = wallsParent;
			GameObject wallL = GameObject.CreatePrimitive(PrimitiveType.Cube);
			wallL.name = "wall-L";
			wallL.transform.localScale = new Vector3(1, height, despawnZoneWidth);
			wallL.transform.position = new Vector3(-despawnZoneWidth / 2, height / 2, 0);
			wallL.GetComponent<Renderer>().enabled = isVisible;
			wallL.transform.parent = wallsParent;
			GameObject wallR = GameObject.CreatePrimitive(PrimitiveType.Cube);
			wallR.name = "wall-R";
			wallR.transform.localScale = new Vector3(1, height, despawnZoneWidth);
			wallR.transform.position = new Vector3(despawnZoneWidth / 2, height / 2, 0);
			wallR.GetComponent<Renderer>().enabled = isVisible;
			wallR.transform.parent = wallsParent;
			GameObject wallB = GameObject.CreatePrimitive(PrimitiveType.Cube);
			wallB.name = "wall-B";
			wallB.transform.localScale = new Vector3(despawnZoneWidth, height, 1);
			wallB.transform.position = new Vector3(0, height / 2, -despawnZoneWidth / 2);
			wallB.GetComponent<Renderer>().enabled = isVisible;
			wallB.transform.parent = wallsParent;
			// The walls are shifted by half a chunk so they line up with chunk edges rather than
			// chunk centres.
			wallsParent.Translate (Chunk.size/2f, 0, Chunk.size/2f);
			wallsParent.parent = worldTF;
		}

		public void startTestMode () {
			enableWalls (false);
			System.Array.Find(FindObjectsOfType<GameObject>(true), g => g.name == "testTerrain").SetActive (true);
		}
		#region AlgebraView: Marching Cubes
		[HideInInspector]
		public Dictionary<Vector3, float> marchingDensities;

		public float getMarchingDensityAt (Vector3 pos) {
			float d;
			if(marchingDensities.TryGetValue(pos,out d)){
				return d;
			} else {
				// Positions with no stored density return this large negative value rather than
				// creating one.
				return -999999;		//TEMP:not creating density
			}
		}
		public void addMarchingDensity(Vector3 pos, float d){
			if(marchingDensities.ContainsKey(pos)){
				marchingDensities[pos] = d;
				return;
			}
			marchingDensities.Add(pos,d);
		}
		#endregion
		#region Blocks
		[HideInInspector]
		public Dictionary<Vector3, Block> blocks;
		public Block getBlockAt (Vector3 pos) {
			Block b=null;
			if(blocks.TryGetValue(pos, out b)){
				return b;
			} else {
				return null;
			}
		}
		public Block getSolidBlock (Vector3 pos) {
			Block b = getBlockAt(pos);
			if(b !=null && b.type != BlockType.air){
				return b;
			} else {
				return null;
			}
		}

		public bool canEditBlockAt(Vector3 pos){
			if (chunkManager.getChunkContaining (pos) != null) {
				return true;
			}
			return false;
		}
		public bool canAttach (Vector3 pos, BlockType blockType, Vector3 hitNorm, Vector3 eulerAng, Block hitBlock = null) {
			if (blockType == BlockType.cube) {
				return true;
			} else if (blockType == BlockType.wheel) {
				// A wheel needs a solid block two steps back along the hit normal and a yaw of
				// 0 or 180 degrees (rounded: eulerAngles gives 179.99998 for 180).
				return (getSolidBlock(pos - hitNorm * 2) != null) && Mathf.Round(eulerAng.y) % 180 == 0;
			} else if (blockType == BlockType.driver) {
				return uniPlayer.curDriverBlock==null;
			} else {
				return (getSolidBlockBelow (pos) != null || hitBlock != null);
			}
		}

		/// <summary>
		/// Cars need a driver block; the group is gathered, optionally saved as a new blueprint,
		/// then every block in it is removed from the world without structural checks and the chunk
		/// redrawn.
		/// </summary>
		public void chunkCollapseToPrefab (Chunk chunk, Transform toTrans, ChunkfabType type, bool saveAsNew){
			if (type == ChunkfabType.Car && uniPlayer.curDriverBlock==null) {
				print ("Cannot create Car without Driver Seat!");
				db.warn("Cannot build Car without Driver Seat!");
				return;
			}
			Transform bodyTF = new GameObject().transform;
			if (type == ChunkfabType.Car) {
				toTrans.name = "Car";
				bodyTF.name = "Body";
			}else{
				bodyTF.name = toTrans.name+" Body";
			}
			toTrans.gameObject.layer = 0;	//TEMP: set Default layer for chunk prefabs in Hierarchy
			bodyTF.parent = toTrans;
			toTrans.gameObject.isStatic= false;
			bodyTF.gameObject.isStatic= false;

			//determine blockGroup
			if (type == ChunkfabType.Car) {
				updateAllConnectedBlocks(uniPlayer.curDriverBlock.localPosition, true, true, true);
			} else if (type == ChunkfabType.ToolGhost) {
				allConnectedBlocks = nonPhysicalBlueprint.blocks;
			} else {	//blueprint
				print ("Connecting ALL blocks in curBlueprint: "+curBlueprint);
				allConnectedBlocks = curBlueprint.blocks;
			}
			Chunk chunkfab = chunkManager.buildChunkfabFromBlocks(allConnectedBlocks);
			chunkfab.transform.parent = bodyTF;
			
			if (type == ChunkfabType.Car) {
				toTrans.GetComponent<Zalritor.PlayerEntity>().isBuilt = true;
			}
			// saveNewBlueprint runs before the removal loop, since removing blocks also strips
			// them from curBlueprint.
			if (saveAsNew && blueprintIsChangedFromOriginal) {
				if (type == ChunkfabType.Car) {
					blueprintManager.saveNewBlueprint(curBlueprint, getBlockAt(uniPlayer.curDriverBlock.position));
				} else {
					print("saveAsNew>TODO: need some way to establish rootBlock?");
					blueprintManager.saveNewBlueprint(curBlueprint, null);
				}
			}
		
			if (type != ChunkfabType.ToolGhost) {
				foreach (Block b in allConnectedBlocks.ToArray()) {
					removeBlock(b, false, false, true);
				}
			}
			//redraw chunk without ConnectedBlocks:
			chunk.redrawBlocks(false);		//true seemed to allow a lot of prefabs to load in async, and they had BlockObj.init() problems

			// The blueprints are emptied last (a ghost leaves the build not yet saved); for ghosts
			// and blueprints allConnectedBlocks is the same list as the blueprint's blocks.
			if (type != ChunkfabType.ToolGhost) { curBlueprint.clear(); }
			nonPhysicalBlueprint.clear();
		}
		/// <summary>
		/// Depth-first flood fill over six-way neighbours; the Contains check stops cycles, and
		/// invincible blocks are never added or passed through. The list is reused across calls
		/// unless reset.
		/// </summary>
		public void updateAllConnectedBlocks (Vector3 blockLocalPos, bool playerCreatedOnly, bool atOrAboveSurfaceOnly, bool resetAllConnectedBlocks){
			if(resetAllConnectedBlocks){
				allConnectedBlocks = new List<Block>();
			}
			foreach (Block b in getNeighborSolidBlocks(blockLocalPos, playerCreatedOnly, atOrAboveSurfaceOnly)) {
				if(!b.isInvincible) {
					if (!allConnectedBlocks.Contains(b)) {
						allConnectedBlocks.Add(b);
						updateAllConnectedBlocks(b.pos, playerCreatedOnly, atOrAboveSurfaceOnly, false);		//recursive call each added block
					}
				}
			}
		}

		public List<Block> getNeighborSolidBlocks (Vector3 blockPos, bool playerCreatedOnly, bool atOrAboveSurfaceOnly) {
			List<Block> list = new List<Block>();
			for(int i =0; i<6; i++){
				Vector3 neighborPos = blockPos + Block.directionVs[i];
				Block b = getSolidBlock (neighborPos);
				if(b!=null){
					if(playerCreatedOnly==false || b.isPlayerCreated){
						// With ground built and the surface filter on, buried blocks are left out
						// and only marked with a debug cube.
						if(chunkManager.buildGround && atOrAboveSurfaceOnly && !(b.isSurface || b.isAboveSurface)){
							db.cube(b.pos, Color.red, 1.02f);
						} else {
							list.Add(b);
						}
					}
				}
			}
			return list;
		}
		public List<Block> getSidewaysNeighborSolidBlocks (Vector3 blockPos) {
			List<Block> list = new List<Block>();
			for (int i = 0; i < 4; i++) {
				Vector3 neighborPos = blockPos + Block.flatDirectionVs[i];
				Block b = getSolidBlock (neighborPos);
				if (b != null) {
						list.Add(b);
				}
			}
			return list;
		}

		public Block getSolidBlockBelow (Vector3 blockPos) {
			return getSolidBlock(blockPos + Vector3.down);
		}
		public Block getSolidBlockAbove (Vector3 blockPos) {
			return getSolidBlock(blockPos + Vector3.up);
		}

		public List<Block> allConnectedBlocks;
		void buildDriver (GameObject newObj) {
			if(uniPlayer.curDriverBlock != null){
				// The old driver block is removed first, so at most one driver block exists at a
				// time; canAttach also refuses a second driver.
				print("REMOVING existing uniPlayer.curDriverBlock:"+uniPlayer.curDriverBlock.transform.name);
				removeBlockObj(uniPlayer.curDriverBlock.transform);
			}
			newObj.name = newObj.GetComponent<BlockObj>().name;
			if (newObj.GetComponent<Rigidbody>()) {
				newObj.GetComponent<Rigidbody>().isKinematic = true;
			}
			newObj.transform.Find("EntrySphere").GetComponent<SphereCollider>().enabled = true;
			uniPlayer.curDriverBlock = newObj.transform;
			newObj.GetComponent<mgCar>().isUniCar = true;
		}
		#endregion
		public void insertIntoBlocks(Vector3 pos, Block newBlock){
			if(blocks.ContainsKey(pos)){ blocks[pos]= newBlock; }
			else { blocks.Add(pos, newBlock); }
		}

		Dictionary<Vector2, int> alteredHeights;

		public void alterHeightToTouch(Vector3 pos){
			alterHeightAt(new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.z)), Mathf.RoundToInt(pos.y));
		}

		public void alterHeightAt(Vector2 newHeightPos, int newY){
			if(!alteredHeights.ContainsKey(newHeightPos)){ alteredHeights.Add(newHeightPos,newY); }
			else { alteredHeights[newHeightPos]=newY; }
		}

		#region addBlock()
		public void addTerrainBlock(Vector3 pos, Quaternion rot, Block newBlock, Chunk _chunk){
			newBlock.pos = pos;
			newBlock.rot = Block.getRotationNum(rot);
			insertIntoBlocks (pos, newBlock);
			chunkManager.addBlockAt (pos, newBlock, _chunk, false);
			if (terraGenSculptEnabled) {
				TerraGen.s.modDensityAt(pos,2);
			}
		}
		//Main addBlock() used by TimeBehaviour.setBlockScapeHeights() too:
		public void addBlock (Vector3 pos, Quaternion rot, ref Block newBlock, bool isPhysical, bool redrawChunk){
			if (!isPhysical) {	//a tool ghost's block stays out of the world: it only joins nonPhysicalBlueprint
				newBlock.pos = pos;
				newBlock.rot = Block.getRotationNum(rot);
				nonPhysicalBlueprint.addBlock(newBlock);
				return;
			}
			bool shouldInstantiate = newBlock.isPrefab;
			GameObject newObj=null;
			Chunk _chunk = chunkManager.getChunkContaining(pos);
			//TEMP: special case of spawning block directly into Prefab
			if(newBlock.type == BlockType.wheel) {
				newBlock.isPlayerCreated = true;
				newBlock.isInvisible = true;
				// Wheels skip the usual prefab path: the object is created here from a fixed
				// prefab slot and shouldInstantiate is cleared so it is not instantiated again
				// below.
				newObj = Instantiate(blockPrefabs[11], pos, rot);
				shouldInstantiate=false;
				if(isPhysical) {
					newObj.transform.parent = _chunk.tf;
					newObj.name = newObj.GetComponent<BlockObj>().name;
				}
				// The block key takes the instantiated object's position, so the dictionary key
				// can differ from the requested pos.
				pos = newObj.transform.position;    //better position, slightly offset under prefab
			}

			newBlock.pos = pos;
			newBlock.rot = Block.getRotationNum (rot);		//NOTE: Quaternion Math DOT operator can tell rotation y degrees AFTER added to list (see: quaternionDistance() )

			// An existing block at this position is removed first (without structural checks) so
			// its dependants, blueprint entry and chunk entry do not outlive it.
			if (blocks.ContainsKey (pos)) {
				removeBlock(getBlockAt(pos), false, false, false);
			}
			insertIntoBlocks (pos, newBlock);
			chunkManager.addBlockAt (pos, newBlock, _chunk, redrawChunk);

			if (newBlock.type != BlockType.air) {
				//TRANSITIONAL AUTO AUTHORING FOR GROUND BLOCKSCAPE:
				Vector2 newHeightPos = new Vector2(pos.x, pos.z);
				int newY = (int)(pos.y);
				int hmapHeight = getHeight(newHeightPos);
				// A block placed exactly one above the stored height becomes the new surface, e.g.
				// height 4 and a block at y=5 raise the column to 5.
				if (hmapHeight == newY - 1) {
					alterHeightAt(newHeightPos, newY);
					//TEMP hmap hack placeholder:
					newBlock.isSupport=true;	//for Structural Integrity
					newBlock.isSurface=true;	//for Structural Integrity
					//TEMP: auto-duplicator of what the block above is assuming to be the surface.. Step 1: Find the surface of what we will call a Blockscape later? Let's START by assuming anything above and below the terrain becomes Blockscape..
					int blocksAbove=0;
					Block blockAbove=null;
					//TEMP: frivolous terrain assignments for block paint mode: mark everything above (probably higher than surface) as Surface as a placeholder for Early Testing (future should be a "Blockscape" operation)
					while (true){
						blocksAbove++;
						blockAbove = getSolidBlock(newBlock.pos + Vector3.up*blocksAbove);
						if(blockAbove==null){ break; }
						blockAbove.isSupport=true;	//for Structural Integrity
					}
					// The loop only breaks when blockAbove is null, so this branch never runs as
					// written.
					if(blockAbove!=null)	//if we stood on a Blockscape before
					{
						newBlock.isSurface=false;
						blockAbove.isSurface = true;
						//Altering height to the block above. A smarter way calculates distance to hmap first, not just blindly blockAbove.isSurface():
						print("TEMP: assuming block above me is highest block at: "+newHeightPos);
						alterHeightAt(newHeightPos, (int)(blockAbove.pos.y));
					}
				}
				else if(hmapHeight<newY-1){
					newBlock.isAboveSurface = true;
					newBlock.isSurface = false;
					newBlock.isSupport = false;
				}

				// When the block cannot reach ground it has already been handed to fall(), so
				// returning here skips blueprint registration and prefab creation.
				if (computeStructuralIntegrity && !assignNeighborSupportBlocks(newBlock)) {
					print("Block cannot support itself, so we will not add it!");
					return;	//exit addBlock(): newBlock was rejected/donated by assignNeighborSupportBlocks()
				}

				//recalc the terrain hole, since we no longer have 'extra' terrain at this new Block's position
				if (terraGenSculptEnabled && TerraGen.s.enabled) {
					TerraGen.s.modDensityAt(pos, 2);
				}
			} else if (TerraGen.s.enabled) {	//BlockType.Air
				//new hole block
				TerraGen.s.modDensityAt(pos, -2);
			}

			if (!isPhysical) {
				nonPhysicalBlueprint.addBlock(newBlock);
			} else if(!isGeneratingWorld){	//removeBlock ALLOWED to use addBlock() (in chunkfab) for BlueprintManager to:: Import/Export a new Blueprint Structure:
				curBlueprint.addBlock(newBlock);
				blueprintIsChangedFromOriginal = true;
			}

			if (shouldInstantiate) {
				Chunk prefabChunk = chunkManager.getChunkContaining(pos);
				Transform prefabTF = prefabChunk ? prefabChunk.transform : null;
				if (prefabTF == null){
					prefabTF = worldTF;
				}
				print("Instantiate: "+ blockPrefabs[(int)newBlock.type-1].name);
				// Prefab slots are offset by one from the BlockType value, so type 1 uses
				// blockPrefabs[0]; the type numbering and the array order must stay in step.
				newObj = Instantiate (blockPrefabs[(int)newBlock.type-1], pos, rot);
				//remove duplicate MeshRenderer and MeshFilter before parenting:
				Destroy(newObj.GetComponent<MeshRenderer>());
				Destroy(newObj.GetComponent<MeshFilter>());
				newObj.isStatic = true;
				if (isPhysical && newBlock.type == BlockType.driver) {
					newBlock.isInvisible = true;
					buildDriver(newObj);
				} else {
					newObj.transform.parent = prefabTF;
				}
			}

			//Unity physics: if not being physically built, make normal block kinematic:
			if (newObj!=null && !isPhysical){
				// Non-physical blocks (the tool ghost) keep only visuals: every Behaviour is
				// disabled and the rigidbody made kinematic so it does not simulate.
				foreach (Behaviour comp in newObj.GetComponents(typeof(Behaviour))){ if (comp.GetType() != typeof(Renderer)){ comp.enabled = false; } }
				if (newObj.GetComponent<Rigidbody>() != null){ newObj.GetComponent<Rigidbody>().isKinematic = true; }
			}
		}
		#endregion
		public void removeBlock (Block removeBlock, bool adjustHeight, bool redrawChunk, bool ignoreStructuralIntegrity) {
			Vector2 blockVec2 = new Vector2(removeBlock.pos.x, removeBlock.pos.z);

			//adjust height hack: put a hole in the ground where this unversed block may have been:
			if (getHeight(blockVec2) >= removeBlock.pos.y) {
				float adjustment = removeBlock.pos.y - 1;
				alterHeightAt(blockVec2, (int)adjustment);
			}

			// Blocks stacked above a removed ground block lose their ground status and must
			// re-check their neighbours for support.
			if (removeBlock.isAboveSurface == false) {
				int blocksAbove = 0;
				Block blockAbove;
				//TEMP: frivol check EVERY block above to see if they're connected (for temp Arrow creating holes above test)
				while (true) {
					blocksAbove++;
					blockAbove = getSolidBlock(removeBlock.pos + Vector3.up * blocksAbove);
					if(blockAbove==null){ break; }
					blockAbove.isAboveSurface = true;
					blockAbove.isSurface = false;
					if (computeStructuralIntegrity) {
						assignNeighborSupportBlocks(blockAbove);
					}
				}
			}

			//Structural Integrity: disown/orphan or collapse anything depending/dependent on this block
			if (computeStructuralIntegrity && !ignoreStructuralIntegrity) {
				if(removeBlock.dependants!=null){
					// Links are cut in two passes: every dependant first drops this block, then
					// each is tested, so the grounding test never follows the removed block.
					for (int i = 0; i < removeBlock.dependants.Count; i++) {
						removeBlock.dependants[i].supportBlocks.Remove(removeBlock);
					}
					for (int i = 0; i < removeBlock.dependants.Count; i++) {
						Block nextBlock = removeBlock.dependants[i];
						if (!isGroundedBlockInRange(nextBlock, maxSupportHorizontalDist)) {
							blockStateManager.fall(nextBlock);
						}
					}
				}
				if(removeBlock.supportBlocks!=null){
					for (int i = 0; i < removeBlock.supportBlocks.Count; i++) {
						removeBlock.supportBlocks[i].dependants.Remove(removeBlock);
					}
				}
			}

			// Every removal marks the blueprint as changed, including those made while collapsing
			// a group into a prefab.
			curBlueprint.removeBlock(removeBlock); blueprintIsChangedFromOriginal = true;
			blocks.Remove(removeBlock.pos);
			chunkManager.removeBlockAt(removeBlock.pos, redrawChunk);

			if (terraGenSculptEnabled) {
				TerraGen.s.modDensityAt(removeBlock.pos,-2);
				// With sculpting on, the density at the removed spot is lowered and raised again
				// at each solid sideways neighbour so the terrain surface follows them.
				foreach (Vector3 v in Block.flatDirection9Vs) {
					if (v != Vector3.zero) {
						Block neighborBlock = getSolidBlock(removeBlock.pos + v);
						if (neighborBlock != null) {
							TerraGen.s.modDensityAt(neighborBlock.pos, 2);
						}
					}
				}
			}
		}
		/// <summary>
		/// Support links are made both ways with every solid neighbour before the grounding test;
		/// returns false and starts a fall when the block cannot reach ground.
		/// </summary>
		public bool assignNeighborSupportBlocks(Block newBlock){
			List <Block> supportNeighbors = getNeighborSolidBlocks(newBlock.pos, false, false);
			foreach(Block b in supportNeighbors){
				b.addSupportBlock(newBlock);	//terrain block steals new block
				newBlock.addSupportBlock(b);	//new block steals surce/support block
			}
			if (!isGroundedBlockInRange(newBlock, maxSupportHorizontalDist)) {
				blockStateManager.fall(newBlock);
				return false;
			}
			return true;
		}
		readonly float maxSupportHorizontalDist = 17;
		/// <summary>
		/// A block not above the surface is grounded by definition. Otherwise the search follows
		/// support links at most four levels deep and succeeds when a ground block lies closer than
		/// maxDist horizontally; longer chains count as unsupported.
		/// </summary>
		bool isGroundedBlockInRange(Block fromBlock, float maxDist){
			if (!fromBlock.isAboveSurface){ return true; }
			if (fromBlock.supportBlocks != null) {
				foreach (Block b in fromBlock.supportBlocks) {
					if (!b.isAboveSurface){
						if(fromBlock.getHorizontalDistanceTo(b)<maxDist){ return true; }
						continue;
					}
					if (b.supportBlocks != null) {
						foreach (Block b2 in b.supportBlocks) {
							if (!b2.isAboveSurface){
								if (fromBlock.getHorizontalDistanceTo(b2) < maxDist) { return true; }
								continue;
							}
							if (b2.supportBlocks != null) {
								foreach (Block b3 in b2.supportBlocks) {
									if (!b3.isAboveSurface) {
										if (fromBlock.getHorizontalDistanceTo(b3) < maxDist) { return true; }
										continue;
									}
									if (b3.supportBlocks != null) {   //TEMP: sub-dependant ground check
										foreach (Block b4 in b3.supportBlocks) {
											if (!b4.isAboveSurface){
												if (fromBlock.getHorizontalDistanceTo(b4) < maxDist) { return true; }
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		public void removeBlockObj (Transform objTF) {	// from transform
			removeBlock (getBlockAt(objTF.position), false, false, true);
			Destroy (objTF.gameObject);
		}

		#region Heightmaps
		public int getHeight (Vector3 v3)
		{
			return getHeight((int)v3.x, (int)v3.z);
		}
		public int getHeight (Vector2 v2)
		{
			return getHeight ((int)v2.x, (int)v2.y);
		}
		//Note: this is now what humans would conisder the "Calcuated" or native height value of the Blockscape geometry:
		// - unless there's a predefined hmap, then it's always correct, very fast..
		public int getHeight (int x, int z){
			Vector2 pos = new Vector2 (x,z);
			if (alteredHeights.ContainsKey(pos)) {
				return alteredHeights[pos];
			} else {
				// heightmaps don't contain the block yet so it's probably a new block.
				// height calculated (done below)
                float height = 0; //TEMP: holding up expected ground lvl of 0
                // Without blockscape generation and without an altered height, every column reads
                // as ground level 0.
                if (generateBlockscape) {
					float perlinScale = chunkManager.tp.perlinScale;
					//TEMP: blockscape terrain geometry resolution
					if (heightResUnderSample>1) {
						// Integer division snaps coordinates down to a grid so neighbouring
						// columns share a height, e.g. with 2, x=5 becomes 4; negative values
						// round toward zero instead.
						x = x / heightResUnderSample * heightResUnderSample;
						z = z / heightResUnderSample * heightResUnderSample;
					}
					// Each pass samples a wider-scaled noise and weights it by i*i/2, with a slow
					// low-frequency mask scaling it; the first half of the passes add and subtract
					// a cross-term.
					for (int i = 1; i <= chunkManager.tp.perlinIterations; i++) {
						height += Mathf.PerlinNoise (x*perlinScale/i, z*perlinScale/i) * Mathf.PerlinNoise((x) * 0.005f, (z) * 0.005f) * (i * i * 0.5f);
						if (i < chunkManager.tp.perlinIterations * 0.5f) {
							height += Mathf.PerlinNoise(z*perlinScale*0.32f, x*perlinScale*0.34f) * perlinScale * perlinScale;
							height -= Mathf.PerlinNoise(z*perlinScale*0.43f, x*perlinScale*0.46f) * perlinScale * perlinScale;
						}
					}
					// Dividing twice by the pass count keeps the i*i weighting from growing the
					// height with more passes.
					height /= chunkManager.tp.perlinIterations;
					height /= chunkManager.tp.perlinIterations;
					height /= chunkManager.tp.altitudeCoef;
				}
                return Mathf.RoundToInt(height);
			}
		}
		#endregion
	}
}//end ns
