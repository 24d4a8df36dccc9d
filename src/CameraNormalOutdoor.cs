/*
 * Camera mode that follows the airplane from a set height and distance behind it at a fixed tilt.
 * Initialize records the grid offset, Activate seeds the pose from the plane's transform, and
 * UpdateMotion then moves that stored pose each frame.
 */
using UnityEngine;

public class CameraNormalOutdoor : BaseCameraMotionHandler
{
    #region Inspector

    [SerializeField] private float lerpEase = 3f;
    [SerializeField] private float yPos     = 7f;
    [SerializeField] private float zDist    = 2f;
    [SerializeField] Vector3 eulers = new Vector3(40,0,0);
    [SerializeField] private float fovOverride = 60;
    #endregion

    /// <summary>
    /// Grid offset captured at Initialize; the camera later rises by how far the grid has moved
    /// since then.
    /// </summary>
    private Vector2 startGridOffset = Vector2.zero;

    public override void Initialize(AirplaneMotionHandler motionHandler, Camera cam)
    {
        base.Initialize(motionHandler, cam);

        gizmoColor = Color.green;
        fieldOfView = fovOverride;
        if (motionHandler != null)
            startGridOffset = motionHandler.gridCenterOffset;
    }

    public override void Activate()
    {
        base.Activate();

        current = motionHandler.airplaneTransform;
    }

    public override MotionData UpdateMotion(float globalGameTime, float deltaGameTime)
    {
        if (motionHandler == null || motionHandler.airplaneTransform == null)
            return identity;

        Vector3 gridOffset = Vector3.zero;
        if (motionHandler != null)
            gridOffset = motionHandler.gridCenterOffset - startGridOffset;

        Vector3 playerPos = motionHandler.airplaneMovementPos;
        Vector3 cameraPos = new Vector3(playerPos.x, gridOffset.y * GlobalGameplaySettings.Values.World.UnitSize + yPos, playerPos.z);
        Vector3 forward;
        Vector3 up;

        // Scales with elapsed time and forward speed; Mathf.Lerp clamps, so a value of 1 or more
        // snaps straight to the target.
        float timeRatio = deltaGameTime * GlobalGameplaySettings.Values.AirplaneMovement.forwardVelocity / lerpEase;

        // X and Y ease toward the target, but Z is set outright so the camera never lags in depth.
        current.pos = new Vector3(
            Mathf.Lerp(current.pos.x, cameraPos.x, timeRatio),
            Mathf.Lerp(current.pos.y, cameraPos.y, timeRatio),
            playerPos.z - zDist);

        Quaternion quaternion = Quaternion.Euler(eulers);
        forward = quaternion * Vector3.forward;
        up      = quaternion * Vector3.up;

        current.forward = forward;
        current.up = up;

        return current;
    }
}
