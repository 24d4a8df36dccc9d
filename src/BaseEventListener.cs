/*
 * Base class for components that react to named events sent through Messenger. Init subscribes
 * OnEventFired to the world-wide channel, and also to a channel private to the parent
 * ResourceChunkInfo when there is one. Reset undoes both subscriptions. A broadcast payload listed
 * in EventKeys runs the overridable HandleEvent, either at once or after Delay in game time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventListener : BaseFXComponent
{
    [HideInInspector]
    [SerializeField]
    public List<string> EventKeys;
    public float Delay = 0;
    string worldPrefix;
    string localPrefix;
    bool isInit;

    //INIT
    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        // Calling Init a second time unsubscribes first, so a reused object does not collect
        // duplicate subscriptions.
        if (this.isInit)
            this.Reset();

        this.worldPrefix = EventHelper.WorldWidePrefix;
        Messenger.AddListener<string>(this.worldPrefix, OnEventFired);

        //get chunk
        ResourceChunkInfo chunk = this.gameObject.GetComponentInParent<ResourceChunkInfo>();

        if (chunk != null)
        {
            // The chunk's instance ID gives every chunk instance its own channel; for example, ID
            // 4512 gives "Local_4512".
            this.localPrefix = EventHelper.LocalPrefix + chunk.GetInstanceID();
            Messenger.AddListener<string>(this.localPrefix, OnEventFired);
        }

        this.isInit = true;
    }

    public override void Reset()
    {
        if (this.isInit == false)
            return;

        Messenger.RemoveListener<string>(this.worldPrefix, OnEventFired);
        Messenger.RemoveListener<string>(this.localPrefix, OnEventFired);
        this.isInit = false;
    }

    private void OnEventFired(string eventKey)
    {
        // Events that reach an inactive object are dropped, not queued.
        if (this.gameObject.activeInHierarchy == false)
            return;

        if (EventKeys.Contains(eventKey))
        {
            if (this.Delay == 0)
                this.HandleEvent();
            else
                base.StartCoroutine(HandleWithDelay());
        }
    }

    IEnumerator HandleWithDelay()
    {
        float startTimestamp = GameSpeedController.globalGameTime;
        float currentTimestamp = startTimestamp;

        // Elapsed time is measured on GameSpeedController.globalGameTime and checked at the end of
        // each frame, so HandleEvent runs on the first frame where the elapsed time reaches Delay.
        while (currentTimestamp - startTimestamp < this.Delay)
        {
            yield return new WaitForEndOfFrame();
            currentTimestamp = GameSpeedController.globalGameTime;
        }

        this.HandleEvent();
    }

    protected virtual void HandleEvent()
    {
        Jets.Log("Implement in childClass");
    }

    public virtual void NotifyLocationSpawned(SpawnpointLocation point)
    { }

    public virtual void NotifyLocationCreated(SpawnpointLocation point)
    { }
}

public class EventHelper
{
    public const string WorldWidePrefix = "WorldWide";
    public const string LocalPrefix = "Local_";
}
