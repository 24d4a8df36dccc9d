/*
 * Root of the volume tree: its TrickleVolume result is passed to every AudioChannel, which scales
 * it further for its clips. Filters set here are forced onto all channels, and through them onto
 * their clips.
 */
using System;
using System.Collections.Generic;

public class AudioGlobalChannel : AudioContainer
{
    private Dictionary<AudioChannelIDX, AudioChannel> audioChannels = new Dictionary<AudioChannelIDX, AudioChannel>();

    protected override void Update(float tempVolume)
    {
        foreach (KeyValuePair<AudioChannelIDX, AudioChannel> channelItem in audioChannels)
        {
            channelItem.Value.TrickleVolume(tempVolume);
        }
    }

    /// <summary>
    /// Records the filter and pushes it to every channel with force, replacing any channel's own
    /// version, and always returns true.
    /// </summary>
    public override bool ApplyFilter(Type filter, Dictionary<string, float> values, bool force = false)
    {
        if (HasFilter(filter))
        {
            // With force, the old filter is first removed from every channel; either way, the new
            // values replace it below.
            if(force)RemoveFilter(filter);
            Jets.Log("RemoveFilter: GlobalChannel already has " + filter+", overriding");
        }

        foreach (KeyValuePair<AudioChannelIDX, AudioChannel> channelItem in audioChannels)
        {
            channelItem.Value.ApplyFilter(filter, values, true);
        }

        filters[filter] = values;
        return true;
    }

    public override bool RemoveFilter(Type filter, bool force = false)
    {
        if (HasFilter(filter))
        {
            filters.Remove(filter);
            foreach (KeyValuePair<AudioChannelIDX, AudioChannel> channelItem in audioChannels)
            {
                // Forced removal strips the filter from each channel and its clips, even where a
                // channel had applied the filter itself.
                channelItem.Value.RemoveFilter(filter, true);
            }
            return true;
        }
        
        Jets.Log("RemoveFilter: GlobalChannel can't remove a filter that it doesn't have applied ("+filter+")");
        return false;
    }

    public Dictionary<AudioChannelIDX, AudioChannel> GetChannels()
    {
        // Returns the live dictionary; AudioChannel.Destroy removes its own entry through it.
        return audioChannels;
    }

    public override void Destroy()
    {
        Jets.Log("Can't destroy the GlobalChannel, although all channels and sound clips will be destroyed. UNIMPLEMENTED");
    }
}
