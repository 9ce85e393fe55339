using UnityEngine;

namespace Zalritor {
    public class EscapeZoneTrigger : MonoBehaviour {

        private void OnTriggerEnter(Collider col) {

            // Only colliders belonging to a Player, found on the object or a parent, get past this
            // check.
            if(!col.GetComponentInParent<Player>()) {
                return;
            }
            // A victim that reaches the zone is rescued.
            GameManagerDefend.s.rescueVictim(col.GetComponentInParent<Player>());
       }
    }
}
