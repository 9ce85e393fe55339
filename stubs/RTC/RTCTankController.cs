// Stand-in for BoneCracker's Realistic Tank Controller asset: the tank's tuning and drive state, held for the game to read.
using UnityEngine;

public class RTCTankController : MonoBehaviour {
	public WheelCollider[] wheelColliders_L;
	public float engineTorque = 2000, maxSpeed = 60, minEngineRPM = 1000, maxEngineRPM = 5000, airTurboFrict = 0.998f;
	[System.NonSerialized] public float throttle, fuelInput, wheelSlip;
}
