/*
 * Each frame, sets the audio volume to twice the alpha of the particle system's start color.
 */
using UnityEngine;

public class FireAudio : MonoBehaviour
{
    void Update()
    {
        GetComponent<AudioSource>().volume = GetComponent<ParticleSystem>().startColor.a * 2.0f;
    }
}
