// Stand-in for UnityEngine's ParticleSystem (the deprecated start and emission properties), TrailRenderer, LensFlare, Halo and ReflectionProbe: they hold their values; nothing is emitted or drawn.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float emissionRate { get; set; } = 10f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer {
		public float widthMultiplier { get; set; } = 1f;
	}

	public class LensFlare : Behaviour {
		public float brightness { get; set; } = 1f;
	}

	// Internal in Unity and reached by name (GetComponent("Halo")); public here so a host can add one.
	public sealed class Halo : Behaviour { }

	public class ReflectionProbe : Behaviour { }
}
