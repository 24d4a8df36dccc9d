using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Middle level of the mix. The global channel's volume, times this channel's own fade and
/// multiplier, is handed to each clip.
/// </summary>
public class AudioChannel : AudioContainer
{
    public AudioChannelIDX channelIdx;
    public float volumeMultiplier = 1.0f;
    private List<AudioClipData> activeAudioClips = new List<AudioClipData>(); 

    /// <summary>
    /// Holding variable to speed up clip updates
    /// </summary>
    private float lastUpdatedParentVolume;

    private readonly AudioGlobalChannel globalChannel;

    public AudioChannel(AudioGlobalChannel globalChannel, AudioChannelIDX audioChannel, float volume, float volumeMultiplier)
    {
        this.globalChannel = globalChannel;
        channelIdx = audioChannel;

        // Default volumes
        currentVolume =  targetVolume = realVolume = volume;

        this.volumeMultiplier = volumeMultiplier;
    }

    /// <summary>
    /// Walks backwards because a clip's update can Destroy it, which removes it from this list.
    /// Example: parent 0.8 with multiplier 0.5 gives each clip a parent volume of 0.4.
    /// </summary>
    protected override void Update(float tempVolume)
    {
        for (int i = activeAudioClips.Count; i-- > 0;)
        {
            activeAudioClips[i].TrickleVolume(tempVolume * volumeMultiplier);
        }

        lastUpdatedParentVolume = tempVolume;
    }


    public void AddClip(AudioClipData clipData)
    {
        if (clipData == null)
        {
            return;
        }

        activeAudioClips.Add(clipData);

        // Since our parents (AudioChannels) can have filters on their own, they need to be of the same ruler as the clips have
        foreach (KeyValuePair<Type, Dictionary<string, float>> item in filters)
        {
            clipData.ApplyFilter(item.Key, item.Value);
        }

        // Since we updated the clip volume based on our own volume multiplier, we try to change it into our volume realm
        // Dividing by all available AudioChannels hurts my brain, basing it on the actual parent channel seems to be best.
        // Also, we want to prevent our volume from having to wait a single update to the next change
        clipData.TrickleVolume(lastUpdatedParentVolume*volumeMultiplier);
    }

    public void RemoveClip(AudioClipData clipData)
    {
        activeAudioClips.Remove(clipData);
    }

    public List<AudioClipData> GetClips()
    {
        return activeAudioClips;
    }

    /// <summary>
    /// Without force, a filter held both here and by the global channel is left alone and false is
    /// returned. With force it is removed first and then reapplied to every clip.
    /// </summary>
    public override bool ApplyFilter(
        Type filter,
        Dictionary<string, float> values,
        bool force = false)
    {
        if (HasFilter(filter))
        {
            if (force) RemoveFilter(filter, true);
            else
            {
                if (ParentHasFilter(filter, globalChannel)) return false;
            }
        }

        foreach (AudioClipData container in activeAudioClips)
        {
            container.ApplyFilter(filter, values, force);
        }

        filters[filter] = values;
        return true;
    }

    public override bool RemoveFilter(Type filter, bool force = false)
    {
        if (HasFilter(filter))
        {
            if(!force && ParentHasFilter(filter, globalChannel))return false;

            // Remove on Clips
            foreach (AudioClipData container in activeAudioClips)
            {
                container.RemoveFilter(filter, force);
            }

            // Remove on Channel itself
            filters.Remove(filter);
            return true;
        }
        else
        {
            Jets.Log("AudioManager.RemoveChannelFilter: Can't remove channel filter, " + channelIdx + " doesn't have filterType: " + filter);
        }
        return false;
    }

    /// <summary>
    /// Walks backwards because each clip's Destroy removes it from the list; afterwards the channel
    /// deregisters from the global channel.
    /// </summary>
    public override void Destroy()
    {
        int c = activeAudioClips.Count;
        while (c-- > 0)
        {
            activeAudioClips[c].Destroy();
        }

        globalChannel.GetChannels().Remove(channelIdx);
    }
}
