// Stand-in for the LuxWater asset's projector renderer on the camera: a component that is enabled or not.
namespace LuxWater {
	public class LuxWater_ProjectorRenderer : UnityEngine.MonoBehaviour { }
}
