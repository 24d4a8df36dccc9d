/*
 * Lets an event spawn or remove a group of pickup spawnpoints. Each pickup point reported as
 * created is collected and given a waiting clipping mode: skip for a forceSpawn listener and
 * rangeBased for a forceRemove listener. The event then switches every collected point to
 * forceSpawn or forceRemove.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PickupEventListener : EventListener
{
    [Serializable]
    public enum TriggerType
    {
        forceSpawn,
        forceRemove,
    }
    public TriggerType triggerType = TriggerType.forceSpawn;
    List<SpawnpointLocation> points = new List<SpawnpointLocation>();

    public override void NotifyLocationCreated(SpawnpointLocation point)
    {
        if (point.type != SpawnpointLocation.Type.pickup)
        {
            Jets.LogWarning("PickupEventListener Warning: Target spawnpoint is not flagged as an Pickup!");
            return;
        }

        point.clippingHandling = this.triggerType == TriggerType.forceSpawn ? SpawnpointLocation.ClippingHandling.skip : SpawnpointLocation.ClippingHandling.rangeBased;

        // Points are never removed from the list, and a point reported twice is added twice.
        this.points.Add(point);
    }

    protected override void HandleEvent()
    {
        if (this.points == null || this.points.Count == 0)
        {
            Jets.LogWarning("PickupEventListener Warning: points == null|| points.count == 0!");
            return;
        }

        switch (this.triggerType)
        {
            case TriggerType.forceSpawn:
                this.SetClipping(SpawnpointLocation.ClippingHandling.forceSpawn);
                break;
            case TriggerType.forceRemove:
                this.SetClipping(SpawnpointLocation.ClippingHandling.forceRemove);
                break;
        }
    }

    private void SetClipping(SpawnpointLocation.ClippingHandling clippingHandling)
    {
        // This only sets the field on each point; nothing is spawned or removed here.
        for (int i = 0; i < this.points.Count; i++)
            this.points[i].clippingHandling = clippingHandling;
    }
}
