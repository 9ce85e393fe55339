using UnityEngine;

// One part of a fire (Fire.cs): each frame the values whose vary flag is set grow, by rate times their top value per
// second, and fall back to low times the top once past it, so the flames and their light flicker. A value's top is the
// one it had when first varied.
[System.Serializable]
public class ParticleHelper {
	public ParticleSystem particles;
	public Light light;
	public bool varyAlpha, varyEmission, varyIntensity, varyRange;
	public float rate = 1f, low = 0.5f;

	[System.NonSerialized] float topAlpha = -1, topEmission = -1, topIntensity = -1, topRange = -1;

	public void IncreaseAlpha() {
		Color c = particles.startColor;
		c.a = increase(c.a, ref topAlpha);
		particles.startColor = c;
	}

	public void IncreaseEmission() {
		particles.emissionRate = increase(particles.emissionRate, ref topEmission);
	}

	public void IncreaseIntensity() {
		light.intensity = increase(light.intensity, ref topIntensity);
	}

	public void IncreaseRange() {
		light.range = increase(light.range, ref topRange);
	}

	float increase(float v, ref float top) {
		if (top < 0) top = v;
		v += top * rate * Time.deltaTime;
		return v > top ? top * low : v;
	}
}
