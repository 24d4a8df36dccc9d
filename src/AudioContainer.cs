/*
 * Per-frame volume propagation runs through TrickleVolume: a container steps its own currentVolume
 * toward targetVolume, multiplies it by the volume its parent passed in, and hands that product to
 * the subclass Update, which pushes it on to children or an AudioSource. Filters are only recorded
 * here, keyed by component type; subclasses decide how to apply them, and ParentHasFilter lets
 * them refuse to override a filter that the parent also holds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
// This base for AudioChannels and AudioClips makes it  easier to handle
// fading in/out channels/clips and allows for filters to be applied other then standard ones.
// Standard types (low pass, etc) have their own function, but others can be applied by using ApplyFilter<T>.
// Again: This base gives AudioChannels and AudioClips the following features:
// - Ability to fade in/out their volume, while being able to just set their target volume
// - Ability to add custom filters
public abstract class AudioContainer
{
    /// <summary>
    /// Maps each filter component type to its property-name/value pairs, e.g. AudioDistortionFilter
    /// to distortionLevel -&gt; 0.5.
    /// </summary>
    protected Dictionary<Type, Dictionary<string, float>> filters = new Dictionary<Type, Dictionary<string, float>>();

    protected float targetVolume = 1f;
    protected float currentVolume = 1f;
    protected float realVolume = 1f;
    /// <summary>
    /// Volume change per second; zero or less makes the next TrickleVolume snap currentVolume to
    /// targetVolume.
    /// </summary>
    protected float fadeSpeed = -1;

    public void TrickleVolume(float parentVolume)
    {
        // Scaling by deltaTime makes the fade rate per second, independent of the frame rate.
        float delta = Time.deltaTime;

        // Calculate new AudioChannel volume
        if (currentVolume != targetVolume)
        {
            if (fadeSpeed <= 0f)
            {
                currentVolume = targetVolume;
            }
            else
            {
                if (currentVolume < targetVolume)
                {
                    // Example: current 0.2, target 1, speed 2 and delta 0.1 give 0.4; Min here
                    // (and Max below) stops a step from overshooting the target.
                    currentVolume = Mathf.Min(targetVolume, currentVolume + delta * fadeSpeed);
                }
                else
                {
                    currentVolume = Mathf.Max(targetVolume, currentVolume - (delta * fadeSpeed));
                }
            }
        }
        // Example: an own volume of 0.5 under a parent value of 0.8 gives 0.4, which Update
        // receives.
        realVolume = currentVolume * parentVolume;

        Update(realVolume);
    }

    public float GetTargetVolume()
    {
        return targetVolume;
    }

    public void SetTargetVolume(float targetVolume, float fadeSpeed)
    {
        // Without a fade, currentVolume jumps now; with one, TrickleVolume walks it toward the new
        // target each frame.
        if (fadeSpeed <= 0f)
        {
            currentVolume = targetVolume;
        }

        this.targetVolume = targetVolume;
        this.fadeSpeed = fadeSpeed;
    }

    public float GetInvidualVolume()
    {
        return targetVolume;
    }

    /// <summary>
    /// Value as of the last TrickleVolume call, including all parent scaling.
    /// </summary>
    public float GetRealVolume()
    {
        return realVolume;
    }

    public abstract bool ApplyFilter(Type filter, Dictionary<string, float> values, bool force = false);
    public bool ApplyFilter<T>(Dictionary<string, float> values)
    {
        return ApplyFilter(typeof (T), values, false);
    }

    public abstract bool RemoveFilter(Type filter, bool force = false);
    public bool RemoveFilter<T>()
    {
        return RemoveFilter(typeof (T));
    }

    public bool HasFilter(Type filterType)
    {
        return filters.ContainsKey(filterType);
    }

    public bool HasFilter<T>()
    {
        return HasFilter(typeof (T));
    }

    /// <summary>
    /// True only when both this container and the parent hold the filter; a filter held only by the
    /// parent returns false, letting the caller proceed.
    /// </summary>
    protected bool ParentHasFilter(Type filter, AudioContainer parent)
    {
        if (HasFilter(filter))
        {
            if (parent.HasFilter(filter))
            {
                Jets.Log("CheckDoubleFilter: Filter " + filter + " already exists and belongs to a parent. Overriding not possible.");
                return true;
            }
            
            Jets.Log("CheckDoubleFilter: Filter " + filter + " already exists and doesn't belong to a parent. Overriding possible.");
        }
        
        return false;
    }

    public void ApplyLowPassFilter(float cutoffFrequency, float lowpassResonaceQ = 1f)
    {
        Dictionary<string, float> VALUES = new Dictionary<string, float>();
        VALUES.Add("cutoffFrequency", cutoffFrequency);
        VALUES.Add("lowpassResonaceQ", lowpassResonaceQ);

        // The keys must match the filter component's property names, because AudioClipData sets
        // them by reflection.
        ApplyFilter<AudioLowPassFilter>(VALUES);
    }

    public void ApplyHighPassFilter(float cutoffFrequency, float highpassResonaceQ)
    {
        Dictionary<string, float> VALUES = new Dictionary<string, float>();
        VALUES.Add("cutoffFrequency", cutoffFrequency);
        VALUES.Add("highpassResonaceQ", highpassResonaceQ);

        ApplyFilter<AudioHighPassFilter>(VALUES);
    }

    public void ApplyEchoFilter(float delay, float decayRatio, float wetMix, float dryMix)
    {
        Dictionary<string, float> VALUES = new Dictionary<string, float>();
        VALUES.Add("delay", delay);
        VALUES.Add("decayRatio", decayRatio);
        VALUES.Add("wetMix", wetMix);
        VALUES.Add("dryMix", dryMix);

        ApplyFilter<AudioEchoFilter>(VALUES);
    }

    public void ApplyDistortionFilter(float distortionLevel)
    {
        Dictionary<string, float> VALUES = new Dictionary<string, float>();
        VALUES.Add("distortionLevel", distortionLevel);

        ApplyFilter<AudioDistortionFilter>(VALUES);
    }

    public void ApplyReverbFilter()
    {
        // Always throws; reverb settings go through ApplyFilter<T> with a hand-built dictionary.
        throw new NotImplementedException(
            "AudioReverbFilter isn't supported as a function because of its many variables, use ApplyFilter<T> with a custom Dictonary instead!");
    }

    public void ApplyChorusFilter()
    {
        throw new NotImplementedException(
            "AudioReverbFilter isn't supported as a function because of its many variables, use ApplyFilter<T> with a custom Dictonary instead!");
    }

    /// <summary>
    /// Concatenates each type and its pairs with no separator between pairs, e.g.
    /// UnityEngine.AudioDistortionFilter:distortionLevel -&gt; 0.5.
    /// </summary>
    public override string ToString() {

        StringBuilder filterString = new StringBuilder();
        foreach (KeyValuePair<Type, Dictionary<string, float>> type in filters) {
            filterString.Append(type.Key + ":");
            foreach ( KeyValuePair<string, float> filterValue in type.Value ) {
                filterString.Append(filterValue.Key +" -> " + filterValue.Value);
            }
        }

        return filterString.ToString();
    }

    public abstract void Destroy();
    /// <summary>
    /// Receives the combined volume once per TrickleVolume call.
    /// </summary>
    protected abstract void Update(float tempVolume);

}
