using UnityEngine;

namespace Zalritor {
	// The suspension part of an offroad car that OffroadCarController looks up; the wheel colliders and RayWheel do its work.
	public class SuspensionOffroadCar : MonoBehaviour {
	}
}
