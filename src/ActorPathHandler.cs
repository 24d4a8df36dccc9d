using UnityEngine;
using System;

/// <summary>
/// Moves a spawned actor along the Spline on its spawn point once the airplane comes within
/// requiredSpawnDist of the point of interest. Progress in splinePos runs from 0 to 1.
/// </summary>
public class ActorPathHandler : IActorMovementHandler
{
    private static int disposeZOffset = 5;

    /// <summary>
    /// Gameobject that we'll move around along the linked Spline-path
    /// </summary>
    private GameObject actorGO;
    private Spline spline;
    private ActorSpawnPointInfo info;

    /// <summary>
    /// Keeps track of actor's movement along the linked Spline-path
    /// </summary>
    private float splinePos;

    /// <summary>
    /// Cached from the info-component, the local position inside the object of the point of interest
    /// </summary>
    private Vector3 pointOfInterest;

    /// <summary>
    /// The amount of units that the actor needs to be away from the airplane before we'll move it along the spline
    /// </summary>
    private float requiredSpawnDist;

    /// <summary>
    /// Cached from the layout, used to move the actor away when disposing
    /// </summary>
    private float boundsExtendMag;

    /// <summary>
    /// Overrides default movement for rings ahead of airplane
    /// </summary>
    private bool forceMoving = false;

    //*****************************************************
    // Public interface:
    //*****************************************************

    public bool enabled
    {
        get;
        set;
    }

    public bool isMoving
    {
        get;
        set;
    }

    /// <summary>
    /// Temporarily start this pathHandler (and ignore requiredSpawnDistance)
    /// </summary>
    public void ForceStart()
    {
        enabled = true;
        isMoving = true;

        forceMoving = true;
    }

    /// <summary>
    /// Stop forcing this pathHandler, and end it after this position
    /// </summary>
    public void ForceStop()
    {
        // Setting enabled to false makes Update return early, so the actor stays wherever it is
        // now.
        forceMoving = false;
        isMoving = true;
        enabled = false;
    }

    /// <summary>
    /// Set the actor's info component so that it can get the spline from it
    /// </summary>
    /// <param name="actorInfo"></param>
    public void SetActorInfoComponent(ActorSpawnPointInfo actorInfo)
    {
        if (actorInfo == null)
        {
            return;
        }

        enabled = true;
        // The actor counts as not moving until it is put in motion, either here on creation or in
        // Update.
        isMoving = false;

        info = actorInfo;
        spline = actorInfo.gameObject.GetComponent<Spline>();
    }

    /// <summary>
    /// Used by worldManager to move actor with particular spline, near airplane
    /// </summary>
    public void SetActorGameObject(Vector3 airplanePos, GameObject actorGO, float boundsExtendMag)
    {
        this.actorGO = actorGO;
        if (spline != null)
        {
            spline.UpdateSpline();
        }

        pointOfInterest = ActorHelper.GetSplinePos(info.splinePointOfInterest, info, spline);

        requiredSpawnDist = ActorHelper.GetAirplaneSpawnDistance(spline, info);
        this.boundsExtendMag = boundsExtendMag;

        // Handle quickly entering or leaving "blocks" on return
        float diff = Mathf.Abs(airplanePos.z - pointOfInterest.z);
        // If the airplane is already inside the range, start partway along the path. For example,
        // requiredSpawnDist 40, diff 10, Length 60 and speed 1 give splinePos (40-10)/60*1 = 0.5.
        if (diff < requiredSpawnDist)
        {
            splinePos = Mathf.Clamp01((requiredSpawnDist - diff) / spline.Length * ActorHelper.GetSpeed(info.speed));
            isMoving = true;
        }

        if(spline != null)
        {
            SetActorToSpline(splinePos, Time.deltaTime);
        }
        else
        {
            Jets.LogWarning("ActorPathHandler missing Spline-component");
        }
    }

    /// <summary>
    /// Update the state of the props to follow the linked Spline-path
    /// and orientate them accordingly to it
    /// </summary>
    /// <param name="airplanePos"></param>
    /// <param name="airplaneVelocity"></param>
    /// <param name="deltaGameTime"></param>
    public void Update(Vector3 airplanePos, float airplaneVelocity, float deltaGameTime)
    {
        if (!enabled)
        {
            return;
        }

        // Motion starts once the point of interest is less than requiredSpawnDist ahead in z. A
        // point behind the airplane also counts. forceMoving skips the distance test.
        if (actorGO != null && spline != null && info != null && (forceMoving || pointOfInterest.z - airplanePos.z < requiredSpawnDist))
        {
            // The last step can push splinePos past 1 before it reaches SetActorToSpline. After
            // that, no further movement happens.
            if (splinePos < 1)
            {
                // The step scales with airplane velocity so the actor keeps pace, and is divided
                // by Length to turn units into progress. For example, speed 1, velocity 20, dt
                // 0.05 and Length 100 add 0.01.
                splinePos += ActorHelper.GetSpeed(info.speed) * airplaneVelocity * deltaGameTime / spline.Length;

                SetActorToSpline(splinePos, deltaGameTime);
                isMoving = true;
            }
        }
    }

    /// <summary>
    /// Set relative position on spline and offset towards normal from that position (set by GetEasedPos)
    /// Also rotate it to follow the spline
    /// </summary>
    /// <param name="splinePos">Progress on the spline</param>
    private void SetActorToSpline(float splinePos, float deltaGameTime)
    {
        // Position uses the eased progress, but rotation uses the raw splinePos.
        float easedPos = ActorHelper.GetEasedPos(splinePos, info);

        Transform t = actorGO.transform;
        t.position = spline.GetPositionOnSpline(easedPos);
        t.rotation = ActorHelper.GetSplineRot(splinePos, info, spline);
    }

    /// <summary>
    /// Checks whether or not we've moved out of the cameras view
    /// </summary>
    /// <param name="camPos"></param>
    public bool CheckDisposal(Vector3 camPos)
    {
        if (actorGO == null)
        {
            return true;
        }

        // The actor is disposable only once its z plus bounds extent plus 5 is behind the camera.
        // For example, z 10, extent 3 and camera at 19 give 18 < 19, so it returns true.
        return (actorGO.transform.position.z + boundsExtendMag + disposeZOffset) < camPos.z;
    }

    /// <summary>
    /// Destroy the actorGameObject
    /// </summary>
    public void Dispose()
    {
        if (actorGO != null)
        {
            UnityEngine.Object.Destroy(actorGO);
        }

        actorGO = null;
        spline = null;
        info = null;
    }
}
