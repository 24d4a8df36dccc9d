/*
 * Plays a sound when a matching event fires and picks its source by priority: a JetsAudioTypes
 * value first, then a string key, then an inline MixData. Force2D selects the flat PlayJets
 * overloads. Otherwise the 3D overloads play at this transform, limited by MaxSoundRange. Only the
 * MixData path uses the optional pitch and volume ranges.
 */
using System;
using UnityEngine;

public class AudioEventListener : EventListener
{
    public string AudioKey;
    public JetsAudioTypes AudioType = JetsAudioTypes.undefined;
    public bool Force2D = false;
    public float MaxSoundRange;
    public MixData AudioData;
    /// <summary>
    /// The -1 defaults turn the random ranges off; a range applies only when both of its ends are
    /// above zero.
    /// </summary>
    public float MinPitch = -1;
    public float MaxPitch = -1;
    public float MinVolume = -1;
    public float MaxVolume = -1;
    float pitch
    {
        get
        {
            float currentPitch = AudioData.pitch;

            if (MinPitch > 0 && MaxPitch > 0)
            {
                currentPitch = UnityEngine.Random.Range(MinPitch, MaxPitch);
            }

            return currentPitch;
        }
    }
    float volume
    {
        get
        {
            float currentVolume = AudioData.volume;

            if (MinVolume > 0 && MaxVolume > 0)
            {
                currentVolume = UnityEngine.Random.Range(MinVolume, MaxVolume);
            }

            return currentVolume;
        }
    }

    protected override void HandleEvent()
    {
        if (AudioType != JetsAudioTypes.undefined)
        {            

            if (Force2D)
                AudioManager.Instance.PlayJets(AudioType);
            else
                AudioManager.Instance.PlayJets3D(AudioType, this.transform, this.MaxSoundRange);
        }
        else if (string.IsNullOrEmpty(AudioKey) == false)
        {
            Jets.Log("Playing key: " + AudioKey);

            if (Force2D)
                AudioManager.Instance.PlayJets(AudioKey);
            else
                AudioManager.Instance.PlayJets3D(AudioKey, this.transform, this.MaxSoundRange);
        }
        else if (string.IsNullOrEmpty(AudioData.name) == false)
        {            
            // The rolled values are written back into AudioData, and without a range the getters
            // return the stored values unchanged. For example, MinPitch 0.9 and MaxPitch 1.1 give
            // a fresh pitch in that span on every event.
            AudioData.pitch = pitch;
            AudioData.volume = volume;

            if (Force2D)
                AudioManager.Instance.PlayJets(AudioData);
            else
                AudioManager.Instance.PlayJets3D(AudioData, this.transform, this.MaxSoundRange);
        }
        else
        {
            Jets.LogWarning("No type, key or audiodata found", this.gameObject);
        }
    }
}
