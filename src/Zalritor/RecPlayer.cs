/*
 * Logs each network state received for a player, and appends those states to a list while
 * recording is on. addState clears the console only when Game.s.cFrame changes, so all states from
 * one frame are listed together. It also draws a line from the gun's fire point to the state's aim
 * position, keyed by the player's photonID.
 */
using UnityEngine;
using System.Collections.Generic;
using M8;




namespace Zalritor{
    [RequireComponent(typeof(Player))]
    public class RecPlayer : MonoBehaviour{
        List<State>                 states = new List<State>();
        Player                      player;
        int                         prevFrame;
        bool                        isRecording      = false;

        
        
        //===========================================================
        //
        void Awake(){
            player = GetComponent<Player>();
        }


        public void addState(State state) {
            if (isRecording) {
                states.Add(state);
            }

            // prevFrame starts at 0, so the first state clears the console unless the frame
            // counter is also 0.
            if (Game.s.cFrame != prevFrame) {
                Admin.s.clearConsole();
                prevFrame = Game.s.cFrame;
            }
            
            Vector3 pos = state.pos.ToVector3();
            Vector3 aim = state.aimPos.ToVector3();
            Vector3 vel = state.vel.ToVector3();

                       // Velocity and angular velocity are logged as magnitudes only, while
                       // position and aim are logged in full.
                       db.log("===========" + player.nickname + "==============");
                       db.log("time: " + state.time);
                       db.log("pos: " + pos);
                       db.log("vel: " + vel.magnitude);
                       db.log("angVel: " + state.angVel.ToVector3().magnitude);
                       db.log("aimPos: " + aim);
            db.lineFollow( player.photonID, player.curEntity.gun.firePoint.position, aim, 0.1f);

                       db.log("throttle: " + state.throttle);
                       db.log("engineThrottle: " + state.engineThrottle);
                       db.log("steer: " + state.steer);
                       db.log("turboActive: " + state.turboActive);
        }

    }

}
