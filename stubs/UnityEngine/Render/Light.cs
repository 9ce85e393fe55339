// Stand-in for UnityEngine's Light: it holds its intensity and range; nothing is lit.
namespace UnityEngine {
	public class Light : Behaviour {
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}
}
