/*
 * An asset, created from the editor's create menu, that holds one driver's tuning values: speed,
 * steering, acceleration, braking distance, goal-reached distance and a car flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DriverSettings", menuName = "DriverSettings")]
public class DriverSettings : ScriptableObject
{
    public bool isCar = true;
    public float speed = 0.06f;
    public float steer = 0.2f;
    public float brakingDist = 15f;
    public float accel = 0.02f;
    public float reachedGoalDist = 4;
    
}
