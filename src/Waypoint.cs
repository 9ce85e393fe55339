/*
 * Adds itself to WaypointManager's shared list on Start; connectionPoints holds the waypoints
 * linked to this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    public List<Waypoint> connectionPoints;
    
    void Start()
    {
        WaypointManager.waypoints.Add(this);
    }
}
