/*
 * In Defend mode, registers its transform as the escape-vehicle spawn every time it is enabled.
 */
using UnityEngine;

namespace Zalritor {
    public class EscapeVehicleSpawn : MonoBehaviour {

        private void OnEnable() {
            if(Game.playMode == PlayMode.Defend) {
                GameManagerDefend.s.assignEscapeVehicleSpawn(transform);
            }
        }

    }
}
