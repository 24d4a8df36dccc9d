/*
 * One playing sound inside an AudioChannel, wrapping an AudioSource. The channel's per-frame
 * TrickleVolume reaches Update, which either destroys the clip or writes the combined volume to
 * the source. Filters become components on the source's GameObject, and their properties are set
 * by reflection from name/value pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioClipData : AudioContainer
{
    public string id;
    public string resourceName;
    public int parentInstanceID;
    public float birthTimeStamp;
    public AudioSource source;
    public AudioChannel parentChannel;
    public bool killOnZeroVolume;

    public bool isDisposed;

    protected override void Update(float tempVolume)
    {
        if (source == null)
        {
            Destroy();
            return;
        }

        // Non-looping clips end by wall time since birthTimeStamp, which must be in
        // realtimeSinceStartup units: a 2-second clip born at 10.0 is destroyed on the first
        // update after 12.0.
        if (!source.loop && source.clip.length < Time.realtimeSinceStartup - birthTimeStamp)
        {
            Destroy();
            return;
        }

        // currentVolume is the clip's own fade level before parent scaling; Stop with a fade sets
        // this flag, so the clip dies in the same call where its fade reaches zero.
        if (killOnZeroVolume && currentVolume <= 0f)
        {
            Destroy();
            return;
        }

        source.volume = tempVolume;
    }

    public override bool ApplyFilter(Type filter, Dictionary<string, float> values, bool force = false)
    {
        Component component = null;
        if (HasFilter(filter))
        {
            // Parent has it, block change
            if (!force && ParentHasFilter(filter, parentChannel))
            {
                return false;
            }

            component = source.gameObject.GetComponent(filter);
        }
        else
        {
            // Apply on self
            component = source.gameObject.GetComponent(filter);
            filters[filter] = values;
        }

        // try to grab or add
        if (component == null)
        {
            component = source.gameObject.AddComponent(filter);
        }

        // Set values
        foreach (KeyValuePair<string, float> item in values)
        {
            if (component == null)
                continue;

            // AudioReverbFilter is getting on my NERVES, no value changes? Get outta town!
            if (component.GetType().GetProperty(item.Key) == null)
            {
                Jets.Log("Can't set value " + item.Value + " of " + item.Key + " at component " + component +
                         ", are you sure you're applying the right values to the right filter?");
                continue;
            }

            // Each key must be a public property name on the filter component, such as
            // distortionLevel on AudioDistortionFilter, and receives the boxed float.
            component.GetType().GetProperty(item.Key).SetValue(component, item.Value, null);
        }


        return true;
    }

    public override bool RemoveFilter(Type filter, bool force = false)
    {
        if (HasFilter(filter))
        {
            // Parent has it, block change
            if (!force && ParentHasFilter(filter, parentChannel))
            {
                return false;
            }

            // DestroyImmediate removes the component at once, so a later ApplyFilter in the same
            // frame adds a fresh component instead of finding this one.
            UnityEngine.Object.DestroyImmediate(source.gameObject.GetComponent(filter));
            filters.Remove(filter);
            return true;
        }

        Jets.LogWarning("RemoveFilter: Can't remove clip filter, " + id + " doesn't have filterType: " + filter);
        return false;
    }

    public void Stop(float fadeOutSpeed = 0f)
    {
        // Zero or negative speed stops at once; otherwise the clip fades, e.g. from 1 at speed 2
        // it reaches 0 after 0.5 seconds and Update then destroys it.
        if (fadeOutSpeed <= 0f)
        {
            Destroy();
        }
        else
        {
            targetVolume = 0f;
            fadeSpeed = fadeOutSpeed;
            killOnZeroVolume = true;
        }
    }

    public void setPitch( float pitch ){
        source.pitch = pitch;
    }

    public override void Destroy()
    {
        // AudioChannel walks its clips backwards, so removing this clip during that loop does not
        // skip the others.
        parentChannel.RemoveClip(this);
        if (source != null)
        {
            UnityEngine.Object.Destroy(source.gameObject);
        }

        isDisposed = true;
    }
}
