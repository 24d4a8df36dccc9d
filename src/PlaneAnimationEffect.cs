/*
 * Plays DOTween shake and spin tweens on two assignable objects, with every tween setting exposed
 * as a field. Shake and Spin do nothing when their target is unassigned, and Spin also plays a
 * logo sound on the main menu intro channel.
 */
using UnityEngine;
using DG.Tweening;

public class PlaneAnimationEffect : MonoBehaviour
{
	public GameObject shakeThisObject;
	public GameObject spinThisObject;
	public float shakeStrength = 1;
	public float shakeDuration = 1;
	public int shakeVibrato = 10;
	public float shakeRandomness = 90;

	public bool shakeRotation = true;
	public bool shakePosition = true;

	public float spinDuration = 1;
	public int spins = 10;
	public Ease spinEasing = Ease.OutCirc;

	public bool useCustomEaseCurve = false;
	public AnimationCurve spinEaseCurve; 
	
	public void Shake ()
	{
		if(shakeThisObject == null) return;

		// Position and rotation shakes run at the same time with the same settings; the final
		// false turns off snapping to whole values.
		if(shakePosition) shakeThisObject.transform.DOShakePosition (shakeDuration, shakeStrength, shakeVibrato, shakeRandomness, false);
		if(shakeRotation) shakeThisObject.transform.DOShakeRotation (shakeDuration, shakeStrength, shakeVibrato, shakeRandomness);
	}

	public void Spin ()
	{
		if(spinThisObject == null) return;

		if (useCustomEaseCurve) {
			// Turns the object spins full turns about its local Y axis, so 10 spins target 3600
			// degrees; FastBeyond360 makes it turn the whole way rather than take the shortest
			// path.
			spinThisObject.transform.DOLocalRotate (new Vector3 (0, spins * 360, 0), spinDuration, RotateMode.FastBeyond360).SetEase (spinEaseCurve);
		} else {
			spinThisObject.transform.DOLocalRotate (new Vector3 (0, spins * 360, 0), spinDuration, RotateMode.FastBeyond360).SetEase (spinEasing);
		}

		// Play flip sound
		AudioManager.Instance.Play(AudioChannelIDX.MainMenuIntro, "RALTAVELLogoSpin", 0.35f, loop : false);
	}

	public void PlaySwooshSound ()
	{
        AudioManager.Instance.Play(AudioChannelIDX.MainMenuIntro, "PlaneFlyAnimation", 0.35f, loop: false);
    }
}
