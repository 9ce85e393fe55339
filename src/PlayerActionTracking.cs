/*
 * Keeps a log of timestamped player actions on one persistent instance that other scripts query
 * through s. The first instance to start registers itself and survives scene loads. AddAction
 * appends to that instance's list, and GetMostRecentAction reads from it. Each PlayerAction stores
 * Time.time when it is logged and works out its age when asked.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerActionTracking : MonoBehaviour
{
    public static PlayerActionTracking s;
    
    public List<PlayerAction> actions = new List<PlayerAction>();

    public enum ActionType
    {
        ClickedReturnToLobbyFromGarage
    }
    
    void Start() {
        // Later instances leave s unchanged, so calls made through them still read and write the
        // first instance's list.
        if (s == null) {
            s = this;
            DontDestroyOnLoad(this);
        }
    }

    public void AddAction(ActionType type) {
        s.actions.Add(new PlayerAction(Time.time, type));
        print("Added Action: " + type);
    }

    public PlayerAction GetMostRecentAction(ActionType type) {
        // Searches the registered instance's list, newest to oldest; returns null when no action of
        // that type exists.
        for (int i = s.actions.Count - 1; i >= 0; i--) {
            if (s.actions[i].type == type) {
                return s.actions[i];
            }
        }
        return null;

    }

    public class PlayerAction
    {
        public float time;
        public ActionType type;

        public float elapsedTime {
            get {
                // Age in scaled game seconds; an action logged at 12 and read at 20 gives 8.
                return Time.time - time;
            }
        }
        public PlayerAction(float time, ActionType type) {
            this.time = time;
            this.type = type;
        }
    }

}
