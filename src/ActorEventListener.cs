/*
 * Drives an actor's movement from an event. When a spawnpoint flagged propActor spawns, its
 * handler is stored. A later matching event calls ForceStart or ForceStop on that handler,
 * depending on the trigger type set in the inspector. An event that arrives before any actor has
 * spawned only logs a warning.
 */
using System;
using UnityEngine;

[Serializable]
public class ActorEventListener : EventListener
{
    [Serializable]
    public enum TriggerType
    {
        forceStart,
        forceStop
    }
    public TriggerType triggetType = TriggerType.forceStart;
    IActorMovementHandler actorHandler;

    public override void NotifyLocationSpawned(SpawnpointLocation point)
    {
        if (point.type != SpawnpointLocation.Type.propActor)
        {
            Jets.LogWarning("ActorEventListener Warning: Target spawnpoint is not flagged as an actor!");
            return;
        }

        // Each spawn replaces the earlier handler, so only the most recently spawned actor is
        // driven.
        this.actorHandler = point.actorHandler;
    }

    protected override void HandleEvent()
    {
        if (this.actorHandler == null)
        {
            Jets.LogWarning("ActorEventListener Warning: actorHandler == null!");
            return;
        }

        switch (this.triggetType)
        {
            case TriggerType.forceStart:
                this.actorHandler.ForceStart();
                break;
            case TriggerType.forceStop:
                this.actorHandler.ForceStop();
                break;
        }
    }
}
