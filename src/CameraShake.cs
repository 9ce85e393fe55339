/*
 * Shakes the camera every frame by a random offset of up to shakeAmount around the local position
 * saved when the component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraShake : MonoBehaviour
{
	public float shakeAmount = 0.7f;
	Vector3 originalPos;

	void OnEnable()
	{
		originalPos = transform.localPosition;
	}

	void Update()
	{
		transform.localPosition = originalPos + (Random.insideUnitSphere * shakeAmount);
	}
}
