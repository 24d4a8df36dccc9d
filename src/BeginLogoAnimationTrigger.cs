/*
 * Drives the main-menu intro. Starting it raises the intro audio channel to full volume, loops the
 * plane animation and a wind sound, and plays the logo animation once for this component's
 * lifetime. OnAnimationFinished fires introDuration seconds after that first logo play. Stopping
 * mutes the channel, stops the wind and stops the plane, and the J key replays both animations at
 * any time.
 */
using UnityEngine;
using System.Collections;
using System;

public class BeginLogoAnimationTrigger : MonoBehaviour
{
    bool logoHasAnimated = false;
    public Animation logoAnimation;
    public Animation planeAnimation;
    public Action OnAnimationFinished;
    private AudioClipData windLoop;

    public float introDuration = 4f;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            AnimationHelper.PlayFirstAvailableAnimation(logoAnimation, WrapMode.Once);
            AnimationHelper.PlayFirstAvailableAnimation(planeAnimation, WrapMode.Loop);
        }
    }

    public void StartIntroAnimation()
    {
        SetVolume(1f);
        // Keeps the logo and its finish callback to the first start; later starts only resume the
        // plane and the wind.
        if (!logoHasAnimated)
        {
            AnimationHelper.PlayFirstAvailableAnimation(logoAnimation, WrapMode.Once);
            StartCoroutine(WaitForIntroAnimation());
            logoHasAnimated = true;
        }
        
        AnimationHelper.PlayFirstAvailableAnimation(planeAnimation, WrapMode.Loop);
        // Kept so StopIntroAnimation can end this loop; a second start without a stop replaces the
        // reference.
        windLoop = AudioManager.Instance.Play(AudioChannelIDX.MainMenuIntro, "WindAmbienceLoop", 1, true);
    }

    public void StopIntroAnimation()
    {
        SetVolume(0f);
        if(windLoop != null) windLoop.Stop(0f);
        planeAnimation.Stop();
    }

    public void PlayLogoSound()
    {
        AudioManager.Instance.Play(AudioChannelIDX.MainMenuIntro, "LogoAnimation", 0.35f);
    }

	IEnumerator WaitForIntroAnimation(){
        yield return new WaitForSeconds(introDuration);
		if(OnAnimationFinished!=null) OnAnimationFinished();
	}

    void SetVolume(float volume)
    {
        AudioChannel audioChannel = AudioManager.Instance.GetAudioChannel(AudioChannelIDX.MainMenuIntro);

        if (audioChannel != null)
            audioChannel.SetTargetVolume(volume, 0f);
    }
}
