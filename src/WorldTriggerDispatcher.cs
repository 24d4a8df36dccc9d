/*
 * A trigger volume that broadcasts EventKey when any collider enters. It uses the world-wide
 * channel, or its own chunk's local channel unless WorldWide is set, which matches the channels
 * EventListener subscribes to.
 */
using System;
using UnityEngine;

public class WorldTriggerDispatcher : BaseFXComponent
{
    public bool WorldWide = false;
    public string EventKey = string.Empty;

    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        Collider collider = this.gameObject.GetComponent<Collider>();
        if (collider != null)
            collider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider collider)
    {
        string eventPrefix = EventHelper.WorldWidePrefix;

        //hack for M all over sound
        if (EventKey == "OpenBridge")
        {
            AudioManager.Instance.Play(AudioChannelIDX.GameSceneMusic, "PickupKey");
        }

        if (this.WorldWide == false)
        {
            ResourceChunkInfo chunk = this.gameObject.GetComponentInParent<ResourceChunkInfo>();
            // Without a parent chunk, the broadcast falls back to the world-wide channel.
            if (chunk != null)
                eventPrefix = EventHelper.LocalPrefix + chunk.GetInstanceID();
        }

        Messenger.Broadcast<string>(eventPrefix, this.EventKey);
    }
}
