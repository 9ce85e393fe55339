/*
 * Each frame, steps every ParticleHelper in the list along whichever of alpha, emission, intensity
 * and range it is flagged to vary.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fire : MonoBehaviour
{
    public List<ParticleHelper> particles;

    // Update is called once per frame
    void Update()
    {
        foreach (ParticleHelper p in particles)
        {
            if (p.varyAlpha) p.IncreaseAlpha();
            if (p.varyEmission) p.IncreaseEmission();
            if (p.varyIntensity) p.IncreaseIntensity();
            if (p.varyRange) p.IncreaseRange();
        }
    }
}
