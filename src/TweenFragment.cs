using System;
using UnityEngine;

public class TweenFragment : MonoBehaviour
{
    public Transform TargetPos;
    public float LerpTime;

    Vector3 initPos;

    float time = 0;
    
    // Start is called before the first frame update
    void Start()
    {
        initPos = transform.position;
        time = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // A random factor from 0 to 2 each frame makes fragments arrive unevenly; Lerp clamps at
        // the target.
        time += Time.deltaTime * UnityEngine.Random.value * 2;
        transform.position = Vector3.Lerp(initPos, TargetPos.position, time/LerpTime);
    }
}
