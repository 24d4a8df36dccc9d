/*
 * Each frame, maps the camera controller's percentage to wave speed and magnitude on this
 * renderer's paper material.
 */
using UnityEngine;

public class SetWingtipFlutteringOnSpeed : MonoBehaviour
{
    float           percentage;
	float			waveSpeed;
	float			magnitude;
	float			minWaveSpeed = 0.05f;
	float			minMagnitude = 0.06f;

	float			maxWaveSpeed = 8.0f;
	float			maxMagnitude = 0.15f;

	CameraController camController;
	Material paperMaterial;


	void Start()
	{
		camController = GameplayAccesPoint.Instance.cameraController;
		// Reading renderer.material gives this renderer its own material instance, so the shader
		// values affect only this object.
		paperMaterial = renderer.material;
		waveSpeed = minWaveSpeed;
		magnitude = minMagnitude;
	}

	void Update()
	{
		ChangeWingtipEffect();
	}

	void ChangeWingtipEffect()
	{
        percentage = camController.GetPercentage();
        // Squaring eases the effect in. A percentage of 0.5 becomes 0.25, giving a wave speed of
        // about 2.04 and a magnitude of 0.0825.
        percentage *= percentage;

		waveSpeed = Mathf.Lerp(minWaveSpeed, maxWaveSpeed, percentage);
		magnitude = Mathf.Lerp(minMagnitude, maxMagnitude, percentage);

		paperMaterial.SetFloat("_WaveSpeed", waveSpeed);
		paperMaterial.SetFloat("_WaveMagnitude", magnitude);
	}
}
