/*
 * Brightens the trail renderers under this object while it turns quickly and dims them as it flies
 * straight.
 */
using UnityEngine;

public class SetTrailRendererOnMovement : MonoBehaviour
{
	public float		maxIntensity = 0.35f;
	public float		deadzone = 15.0f;

	TrailRenderer[]		renderers;
	Vector3				oldForward;

	void Start ()
	{
		renderers = gameObject.GetComponentsInChildren<TrailRenderer>();
		oldForward = Vector3.forward;
	}

	void Update ()
	{
		if (renderers == null || renderers.Length == 0)
		{
			return;
		}
		Vector3		_Forward = transform.forward;
		float		_Angle = Vector3.Angle(_Forward, oldForward) / Time.smoothDeltaTime;

		oldForward = _Forward;

		// Turn rate is in degrees per second. For example, 1.5 degrees in a 1/60 s frame gives 90,
		// so intensity is 0.35 × (90 − 15) / 180, about 0.146.
		float		_Intensity = maxIntensity * Mathf.Clamp01((_Angle - deadzone) / 180.0f);
		foreach (TrailRenderer _Trail in renderers)
		{
			if (_Trail.sharedMaterial != null)
			{
				// The tint goes on the shared material, so every renderer using that material
				// changes too.
				_Trail.sharedMaterial.SetColor("_TintColor", new Color(_Intensity, _Intensity, _Intensity));
			}
		}
	}
}
