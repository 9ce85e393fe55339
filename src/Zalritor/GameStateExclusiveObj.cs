/*
 * Shows or hides exclusiveObj, which defaults to its own object, as the game state and network
 * status change. A game state turns the object on only if that state is not in excludeStates and
 * is in includeStates, or if includeStates is empty. A network status in excludeNetStatus turns it
 * off and one in includeNetStatus turns it on, in that order. So a status in both lists leaves it
 * on, and a status in neither changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalritor {
    public class GameStateExclusiveObj : MonoBehaviour {


        [SerializeField]
        private List<GameState> includeStates = new List<GameState>();
        [SerializeField]
        private List<GameState> excludeStates = new List<GameState>();

        [SerializeField, Space(20)]
        private List<NetStatus> includeNetStatus = new List<NetStatus>();
        [SerializeField]
        private List<NetStatus> excludeNetStatus = new List<NetStatus>();

        public GameObject exclusiveObj;

        private void Awake() {
            if(this.exclusiveObj == null)
                exclusiveObj = gameObject;

            // Subscribing in Awake instead of OnEnable keeps it listening while the object has
            // deactivated itself. OnDestroy removes the handlers from these static events.
            Game.OnGameStateChanged += gameStateChanged;
            NetworkStatus.onStatusChange += netStatusChanged;
        }

        private void gameStateChanged(GameState newState) {

            bool newActiveState = true;

            if(includeStates.Count > 0 && !includeStates.Contains(newState)) {
                newActiveState = false;
            } else if(excludeStates.Contains(newState)) {
                newActiveState = false;
            }
            
            exclusiveObj.SetActive(newActiveState);
        }

        private void netStatusChanged(NetStatus newNetStatus) {
            if(exclusiveObj == null) {
                print("NULL: " + exclusiveObj);
                return;
            }

            if(excludeNetStatus.Contains(newNetStatus))
                exclusiveObj.SetActive(false);

            if(includeNetStatus.Contains(newNetStatus))
                exclusiveObj.SetActive(true);
        }

        private void OnDestroy() {
            Game.OnGameStateChanged -= gameStateChanged;
            NetworkStatus.onStatusChange -= netStatusChanged;
        }

    }

}
