/*
 * Holds both team flags behind the static s, which Awake sets, and the spawn positions gathered
 * from the children of the object named by flagSpawnsParentName. When GameManager raises
 * OnGameStarted in multiplayer, it first reads saved spawn indices from the Photon room
 * properties. In capture-the-flag it then moves each flag to its spawn, makes that spot its base
 * and attaches it there; in other modes both flags are deactivated. GetFlagPosNum chooses a spawn
 * index, while getFlagNamed and dropAllFlags handle lookups and resets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zalritor {
    public class FlagManager : MonoBehaviour {

        public static FlagManager s;

        [System.NonSerialized]
        public Flag flagBlue;
        [System.NonSerialized]
        public Flag flagRed;

        public string flagSpawnsParentName = "FlagSpawns";

        /// <summary>
        /// Spawn index per flag; -1 means none has been chosen, and the flag keeps its placed
        /// position.
        /// </summary>
        [System.NonSerialized]
        public int curPosNumRed = -1;
        [System.NonSerialized]
        public int curPosNumBlue = -1;

        private Transform flagSpawnsTF;

        List<Vector3> spawns = new List<Vector3>();

        /// <summary>
        /// False when no object has the spawns name, in which case spawns stays empty.
        /// </summary>
        private bool hasMultiSpawns = false;

        void Awake() {
            s = this;

            flagSpawnsTF = GameObject.Find(flagSpawnsParentName)?.transform;
            hasMultiSpawns = flagSpawnsTF != null;

            // gather all potential flag spawns
            if(hasMultiSpawns) {
                foreach(GameObject spawn in flagSpawnsTF.GetAllChildren()) {
                    spawns.Add(spawn.transform.position);
                }
            }

        }

        void Start() {
            GameManager.s.OnGameStarted.AddListener(HandleGameStarted);
        }


        public Flag getFlagNamed(string name) {
            // Matches the lowercase names, such as "red"; any other name returns null. Both flags
            // must have registered before this is called.
            if(name == flagBlue.teamNameTxt) {
                return flagBlue;
            } else if(name == flagRed.teamNameTxt) {
                return flagRed;
            } else
                return null;
        }

        void HandleGameStarted() {
            print(this + " HandleGameStarted");

            // RESTORE FLAG POS NUMS FROM CUSTOM PROPERTIES
            if(Game.isMultiplayer) {
                // Only the red key is checked; the blue value is read along with it.
                if(PhotonNetwork.room.CustomProperties["flagPosNum_red"] != null) {
                    curPosNumRed = (int)PhotonNetwork.room.CustomProperties["flagPosNum_red"];
                    curPosNumBlue = (int)PhotonNetwork.room.CustomProperties["flagPosNum_blue"];
                }
            }


            // CAPTURE THE FLAG
            if(Game.arenaMode == ArenaMode.CaptureTheFlag) {
                // Each flag stands at the spawn its pos num names.
                if(curPosNumRed >= 0 && curPosNumRed < spawns.Count) flagRed.tf.position = spawns[curPosNumRed];
                if(curPosNumBlue >= 0 && curPosNumBlue < spawns.Count) flagBlue.tf.position = spawns[curPosNumBlue];
                // attachToBase moves a flag to its stored start pose, so the start pose is updated
                // first. Without this, each flag would jump back to where it was placed.
                flagRed.updateStartPos();
                flagBlue.updateStartPos();
                flagRed.attachToBase("Start()");
                flagBlue.attachToBase("Start()");
            } else {
                // deactivate entire flag setup for other games
                flagRed.gameObject.SetActive(false);
                flagBlue.gameObject.SetActive(false);
            }
        }

        public int GetFlagPosNum(TeamName teamName) {

            // if single player, move the flags to a different spawn
            if(!Game.s.hasClient) {
                if(teamName == TeamName.Red) {
                    curPosNumRed = mgExtensions.rndExclude(curPosNumRed, 0, spawns.Count);
                    return curPosNumRed;
                } else if(teamName == TeamName.Blue) {
                    curPosNumBlue = mgExtensions.rndExclude(curPosNumRed, 0, spawns.Count);
                    return curPosNumBlue;
                } else
                    return 0;
            }

            // factor in nearby teammates
            Dictionary<int, float> posNumDistances = new Dictionary<int, float>();

            // client and its team mates
            List<PlayerEntity> pentities = Game.s.client.getTeammates();
            // Adds the client's own entity so it is weighed with its teammates.
            pentities.Add(Game.s.client.curEntity);

            for(int i = 0; i < spawns.Count; i++) {
                Vector3 spawnPos = spawns[i];

                float dist = 0;
                foreach(PlayerEntity pentity in pentities) {
                    // Missing or dead entities add nothing to a spawn's sum.
                    if(pentity && pentity.tf != null && pentity.isAlive) {
                        float distToTeammate = Vector3.Distance(spawnPos, pentity.tf.position);
                        dist += distToTeammate;
                    }
                }

                posNumDistances.Add(i, dist);
            }

            // get the spawn with the maximum distance to all nearby teammates (0 on a map without spawns)
            return posNumDistances.Count == 0 ? 0 : posNumDistances.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
        }

        public void dropAllFlags(string cause) {
            // drop sends each flag back to base whether or not it is carried.
            flagBlue.drop("dropAllFlags: " + cause);
            flagRed.drop("dropAllFlags: " + cause);
        }

    }
}
