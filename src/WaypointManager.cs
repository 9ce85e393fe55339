/*
 * Creates a fresh shared waypoint list in Awake, which each Waypoint's Start then fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointManager : MonoBehaviour
{
    public static List<Waypoint> waypoints;

    void Awake()
    {
       waypoints = new List<Waypoint>();
    }
}
