using UnityEngine;

/// <summary>
/// One camera behaviour that CameraController can run: it follows the airplane's motion and tells
/// where the camera should be for the current game time.
/// </summary>
public abstract class BaseCameraMotionHandler : MonoBehaviour
{
    protected AirplaneMotionHandler motionHandler;
    protected Camera cam;
    protected MotionData current;
    /// <summary>
    /// Where the camera stood when the handler was initialized; returned while there is nothing to
    /// follow, so the camera stays put.
    /// </summary>
    protected MotionData identity = new MotionData(Vector3.zero, Vector3.forward);
    protected Color gizmoColor = Color.white;
    protected float fieldOfView = 60f;

    public virtual void Initialize(AirplaneMotionHandler motionHandler, Camera cam)
    {
        this.motionHandler = motionHandler;
        this.cam = cam;

        if (cam != null)
        {
            identity = cam.transform;
        }
        current = identity;
    }

    /// <summary>
    /// The camera takes this handler's field of view.
    /// </summary>
    public virtual void Activate()
    {
        if (cam != null)
        {
            cam.fieldOfView = fieldOfView;
        }
    }

    public abstract MotionData UpdateMotion(float globalGameTime, float deltaGameTime);
}
