/*
 * Keeps prop and wall colliders switched off until the player's airplane comes near, and batches
 * the on/off decisions into two time-sliced cycles. RegisterActiveObject disables each qualifying
 * collider and records it as a ColliderRepresentor with a world position and an approximate
 * radius. On a short interval, UpdateRepresentorStates works out which representors should change
 * state and queues them in cycleRepresentors. On a longer interval, ApplyRepresentorStates writes
 * the queued states to the real colliders. Positions are captured at registration and are not
 * refreshed afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Snapshot of one managed collider; id is its instance id, used by RemoveFromLists for lookup,
/// targetState is the last computed enabled state, and stateChanged marks it as waiting in the
/// queue.
/// </summary>
public class ColliderRepresentor
{
    public int id;
    public Vector3 pos;
    public float radius;

    public bool targetState;
    public bool stateChanged;

    public Collider collider;
}

public class ColliderRangeController : BaseController
{
    public bool drawGizmos = true;

    // helpers
    float currentTimeStamp = 0;
    /// <summary>
    /// Cycle indexes seen in the previous frame; a pass runs only when the index computed for the
    /// current frame differs from these.
    /// </summary>
    int currentUpdateCycle = 0, currentApplyCycle = 0;

    // time intervals
    public float
        updateStateInterval = 0.2f,
        applyStateInterval = 0.6f,
        playerIphoneFourRadius = 50f,
        playerDefaultRadius = 125f;

    /// <summary>
    /// minRangeFactor is the fraction of the combined radius inside which a collider is enabled
    /// whatever the heading; beyond that, maxDotProduct is the cosine threshold of the forward cone
    /// (0.9 is roughly 25.8 degrees).
    /// </summary>
    public float
        minRangeFactor = 0.333f,
        maxDotProduct = 0.9f;

    /// <summary>
    /// Only colliders on these two layers are managed; other colliders in a registered hierarchy
    /// keep their enabled state.
    /// </summary>
    public int
        layerProps = 8,
        layerWalls = 9;

    /// <summary>
    /// allRepresentors holds every managed collider; cycleRepresentors holds those whose target
    /// state changed and still await the next apply pass.
    /// </summary>
    List<ColliderRepresentor>
        allRepresentors = new List<ColliderRepresentor>(),
        cycleRepresentors = new List<ColliderRepresentor>();

    float playerEnableRadius;
    AirplaneMotionHandler motionHandler;

    /// <summary>
    /// Sets the radius used for the proximity test in UpdateRepresentorStates.
    /// </summary>
    void Initialize()
    {
        playerEnableRadius = playerDefaultRadius;
    }

    public void RegisterActiveObject(GameObject go)
    {
        // includeInactive is true, so colliders under inactive children are registered too.
        Collider[] colliders = go.GetComponentsInChildren<Collider>(true);
        int index = colliders.Length;
        while (--index > -1)
        {
            Collider c = colliders[index];
            int layer = c.gameObject.layer;
            if (layer != layerProps && layer != layerWalls)
                continue;
            // The collider starts disabled and is enabled only when an apply pass sets targetState
            // true.
            c.enabled = false;

            // Dropping any existing entry first means that registering the same object again
            // replaces its representors rather than duplicating them.
            RemoveFromLists(c);

            Vector3 scale = GetRecursiveScale(c.transform);
            float radius = 0;
            if (c is BoxCollider)
            {
                // The radius is half the diagonal of the scaled box; for example, size (2,2,2) at
                // unit scale gives a magnitude of about 3.46 and a radius of about 1.73. Colliders
                // that are neither boxes nor spheres keep radius 0, so only their position counts.
                Vector3 extents = Vector3.Scale((c as BoxCollider).size, scale);
                radius = extents.magnitude / 2;
            }
            else if (c is SphereCollider)
            {
                // A sphere uses its largest scale axis, so it is never underestimated under
                // non-uniform scale.
                radius = (c as SphereCollider).radius * Mathf.Max(scale.x, scale.y, scale.z);
            }

            int instID = c.GetInstanceID();
            // pos is the transform's world position, not the collider's centre.
            ColliderRepresentor cr = new ColliderRepresentor()
            {
                id = instID,
                pos = c.transform.position,
                radius = radius,
                collider = c
            };

            allRepresentors.Add(cr);
        }
    }

    public void UnregisterActiveObject(GameObject go)
    {
        Collider[] colliders = go.GetComponentsInChildren<Collider>(true);
        int index = colliders.Length;
        while (--index > -1)
        {
            Collider c = colliders[index];
            // Unregistering disables every collider in the hierarchy, whatever its layer.
            c.enabled = false;
            RemoveFromLists(c);
        }
    }

    /// <summary>
    /// Multiplies localScale component-wise up the parent chain; rotations between levels are not
    /// taken into account.
    /// </summary>
    Vector3 GetRecursiveScale(Transform trans)
    {
        Vector3 scale = trans.localScale;
        Transform parentTrans = trans.parent;

        if (parentTrans != null)
        {
            while (parentTrans != null)
            {
                scale = Vector3.Scale(scale, parentTrans.localScale);
                parentTrans = parentTrans.parent;
            }
        }

        return scale;
    }

    void RemoveFromLists(Collider coll)
    {
        // A linear search by instance id removes at most the first match in each list.
        int instID = coll.GetInstanceID();
        int index1 = allRepresentors.FindIndex(item => { return item.id == instID; });
        int index2 = cycleRepresentors.FindIndex(item => { return item.id == instID; });

        if (index1 != -1)
            allRepresentors.RemoveAt(index1);
        if (index2 != -1)
            cycleRepresentors.RemoveAt(index2);
    }

    //
    // Update cycles

    void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale, so the cycles keep running while game time
        // is paused.
        currentTimeStamp = Time.realtimeSinceStartup;

        // evaluate cycles
        int appCycle = (int)System.Math.Floor(currentTimeStamp / applyStateInterval);
        // Cycle index example: with updateStateInterval 0.2 and time 1.9, floor(9.5) is 9, so the
        // next update pass runs when the index becomes 10 at 2.0s. Updates are checked before
        // applies, so when both boundaries are crossed in the same frame, the new changes are
        // applied at once.
        int updCycle = (int)System.Math.Floor(currentTimeStamp / updateStateInterval);

        if (updCycle != currentUpdateCycle)
            UpdateRepresentorStates();

        if (appCycle != currentApplyCycle)
            ApplyRepresentorStates();

        currentApplyCycle = appCycle;
        currentUpdateCycle = updCycle;
    }

    //
    // Logic

    void UpdateRepresentorStates()
    {
        motionHandler = null;

        if (motionHandler == null)
        {
            Jets.LogWarning("Implemtent");
            return;
        }

        // The airplane's position and heading feed TestClipping for every representor.
        Vector3 pos = motionHandler.airplaneTransform.transform.position;
        Vector3 forward = motionHandler.airplaneTransform.transform.forward;

        int index = allRepresentors.Count;
        while (--index > -1)
        {
            ColliderRepresentor cr = allRepresentors[index];
            // Representors already queued are skipped, so each appears in cycleRepresentors at
            // most once until it is applied.
            if (cr.stateChanged)
                continue;

            bool newState = TestClipping(cr, pos, forward, playerEnableRadius, true);

            // Only transitions are queued; the flag, the queue entry and the new target state are
            // set together.
            if (cr.targetState != newState)
            {
                cr.stateChanged = true;
                cycleRepresentors.Add(cr);
                cr.targetState = newState;
            }
        }
    }

    /// <summary>
    /// Returns true when the two spheres overlap, that is, when the distance is less than radius
    /// plus collRep.radius. With the dot test, a representor also needs to be very close or ahead
    /// within the cone. Example: 125 + 5 gives 130, and minRange is about 43.3; a collider 100
    /// units away is enabled only if the dot product with the forward vector exceeds 0.9.
    /// </summary>
    bool TestClipping(ColliderRepresentor collRep, Vector3 pos, Vector3 forward, float radius, bool performDotTest)
    {
        float composedRadius = radius + collRep.radius;
        float sqrMagnitude = (collRep.pos - pos).sqrMagnitude;
        if (sqrMagnitude < composedRadius * composedRadius)
        {
            if (performDotTest)
            {
                float minRange = composedRadius * minRangeFactor;
                if (sqrMagnitude < minRange * minRange)
                    return true;
                return Vector3.Dot(forward, (collRep.pos - pos).normalized) > maxDotProduct;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    // Apply states
    void ApplyRepresentorStates()
    {
        // The null check uses Unity's overloaded equality, so colliders destroyed since
        // registration are skipped.
        foreach (ColliderRepresentor cr in cycleRepresentors)
        {
            if (cr.collider != null)
                cr.collider.enabled = cr.targetState;

            // Draws a green ray for enable or a red ray for disable, lasting one second, with
            // length equal to the radius.
            if (drawGizmos)
                Debug.DrawRay(cr.pos, Vector3.up * cr.radius, cr.targetState ? Color.green : Color.red, 1f);

            cr.stateChanged = false;
        }

        // Each applied representor has had stateChanged reset, so it can be queued again by a
        // later update pass.
        cycleRepresentors.Clear();
    }

}
