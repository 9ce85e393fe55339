/*
 * Holds a prefab, per-axis random rotation limits and a count, and also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class TerrainRand : MonoBehaviour {

    public GameObject prefab;

    public float randomRotationX;

    public float randomRotationY;

    public float randomRotationZ;
    
    public int count = 1000;
}
