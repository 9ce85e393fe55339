using UnityEngine;
using Game2Scene;

namespace Zalritor
{
	/// <summary>
	/// Swaps one material slot to goalMat on a goal and restores it on the next round; subscribes
	/// in Start, so SoccarBall.s must already be set by the ball's Awake, and unsubscribes when
	/// destroyed (Start runs once, so a disabled object keeps its handlers).
	/// </summary>
	public class GoalMaterialChange : MonoBehaviour
	{
		public int matIndex;
		public Material goalMat;
		Material origMat;
		MeshRenderer renderer;

		void Start()
		{
			renderer = GetComponent<MeshRenderer>();
			// A copy is kept because the slot's material is later overwritten in place by
			// CopyPropertiesFromMaterial.
			origMat = new Material(renderer.materials[matIndex]);
			if (SoccarBall.s)
			{
				SoccarBall.s.onGoal += changeMat;
				SoccarBall.s.onNextRound += revertMat;
			}
		}
		
		void OnDestroy()
		{
			if (SoccarBall.s)
			{
				SoccarBall.s.onGoal -= changeMat;
				SoccarBall.s.onNextRound -= revertMat;
			}
		}

		void changeMat()
		{
			renderer.materials[matIndex].CopyPropertiesFromMaterial(goalMat);
		}

		void revertMat()
		{
			renderer.materials[matIndex].CopyPropertiesFromMaterial(origMat);
		}
	}
}
