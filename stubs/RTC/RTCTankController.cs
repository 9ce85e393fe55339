// Stand-in for the Realistic Tank Controller asset's tank (as the game tuned it): it holds its values.
using UnityEngine;

public class RTCTankController : MonoBehaviour {
	public float airTurboFrict, engineTorque, fuelInput, maxEngineRPM, maxSpeed, minEngineRPM, throttle, wheelSlip;
	public WheelCollider[] wheelColliders_L;
}
