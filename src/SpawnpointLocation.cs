/*
 * Describes one spawn point: the kind of resource to place, its position, orientation and scale,
 * how clipping is handled, the classification filters used to choose a resource, and the object
 * spawned there.
 */
using UnityEngine;

[System.Serializable]
public class SpawnpointLocation
{
    public enum Type
    {
        chunk, propsStationary, propActor, pickup, custom
    }

    public enum ClippingHandling
    {
        rangeBased, forceSpawn, forceRemove, skip
    }

    public SpawnpointLocation.Type type;
    public SpawnpointLocation.ClippingHandling clippingHandling;
    public Vector3 pos = Vector3.zero;
    public Vector3 orientation = Vector3.zero;
    public Vector3 scale = Vector3.one;
    public SpawnProbability probability = SpawnProbability.average;
    public Bounds worldBounds;
    public GameObject spawnedObject;

    // chunk specific
    public ChunkPlacementType placement;
    public Vector3 endSnappoint;

    // props speific
    public PropClassification[] propClassifications;
    public IActorMovementHandler actorHandler;
    public ActorClassification[] actorClassifications;
    public ActorSpeed actorSpeed;

    // pickup
    public PickupClassification pickupClassification;
    public string pickupCustomKey;

    // eventlistener
    public EventListener[] eventListeners;

    public SpawnpointLocation() { }

    public SpawnpointLocation(Transform emergedFrom)
    {
        // With a null transform, eventListeners stays null; otherwise listeners are gathered from
        // its whole hierarchy.
        if (emergedFrom == null)
            return;
        this.eventListeners = emergedFrom.gameObject.GetComponentsInChildren<EventListener>();
    }

    public void SetResourceToWorldBounds(Bounds resourceBounds)
    {
        // Shifts the resource's local bounds by pos without applying orientation or scale; for
        // example, centre (0,1,0) at pos (5,0,0) gives world centre (5,1,0) with the same size.
        worldBounds = new Bounds(pos + resourceBounds.center, resourceBounds.extents * 2f);
    }

    internal void Dispose()
    {
        // Only the reference is dropped; the spawned object is not destroyed here.
        spawnedObject = null;
        propClassifications = null;

        pickupCustomKey = null;

        eventListeners = null;
        if (actorHandler != null)
        {
            // The handler is disposed, but the actorHandler reference itself is kept.
            actorHandler.Dispose();
        }
    }

}
