/*
 * Gives the object a random starting yaw, then turns it about Y at speed degrees per second.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Rotateobject : MonoBehaviour
{
    public float speed;

    void Start()
    {
        transform.Rotate(new Vector3(0, Random.Range(0f, 360f), 0));
    }

    void Update()
    {
        transform.Rotate(new Vector3(0, speed * Time.deltaTime, 0));
    }
}
