using UnityEngine;

/// <summary>
/// Moves the game camera with its motion handler on game time, shakes it on hits, and widens its
/// field of view while a speed boost runs.
/// </summary>
public class CameraController : BaseController, IGameTimeListener
{
    private const float ShakeMagnitude = 0.5f;

    /// <summary>
    /// Game time since the last boost; a boost sets it to 0, and -1 means no boost widens the view.
    /// </summary>
    public float fovTimeStamp = -1f;

    private Camera cam;
    private BaseCameraMotionHandler motionHandler;
    private float baseFieldOfView;
    private float fovPercentage;
    private float shakeAmount;

    public override void Awake()
    {
        base.Awake();
        GameplayAccesPoint.Instance.cameraController = this;
    }

    /// <summary>
    /// Sent by the scene's initialization, before the mission intro can switch the main camera
    /// off. Without a main camera one is made.
    /// </summary>
    void Initialize()
    {
        cam = Camera.main;
        if (cam == null)
        {
            GameObject camGO = new GameObject("r_GameCamera", typeof(Camera));
            camGO.tag = "MainCamera";
            cam = camGO.camera;
        }
    }

    public void ApplyCameraShake(float amount)
    {
        shakeAmount = Mathf.Max(shakeAmount, amount);
    }

    /// <summary>
    /// How far the boost has widened the view, from 0 to 1.
    /// </summary>
    public float GetPercentage()
    {
        return fovPercentage;
    }

    public void ResetFOV()
    {
        fovTimeStamp = -1f;
        fovPercentage = 0f;
        if (cam != null)
        {
            cam.fieldOfView = baseFieldOfView;
        }
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime)
    {
        if (cam == null || (motionHandler == null && !ActivateMotionHandler()))
        {
            return;
        }

        UpdateFOV(deltaGameTime);

        MotionData motion = motionHandler.UpdateMotion(globalGameTime, deltaGameTime);
        if (shakeAmount > 0f)
        {
            motion.pos += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * shakeAmount * ShakeMagnitude;
            shakeAmount = Mathf.Max(shakeAmount - deltaGameTime, 0f);
        }
        cam.transform.SetMotionData(motion);
    }

    /// <summary>
    /// The camera follows the player's airplane with the motion handler found on this controller
    /// or on the camera, else with the normal outdoor one.
    /// </summary>
    private bool ActivateMotionHandler()
    {
        PlayerController playerController = GameplayAccesPoint.Instance.playerController;
        if (playerController == null || playerController.motionHandler == null)
        {
            return false;
        }

        motionHandler = GetComponent<BaseCameraMotionHandler>();
        if (motionHandler == null)
        {
            motionHandler = cam.GetComponent<BaseCameraMotionHandler>();
        }
        if (motionHandler == null)
        {
            motionHandler = cam.gameObject.AddComponent<CameraNormalOutdoor>();
        }

        motionHandler.Initialize(playerController.motionHandler, cam);
        motionHandler.Activate();
        baseFieldOfView = cam.fieldOfView;
        return true;
    }

    /// <summary>
    /// The view widens at the increase rate while the boost's motion lasts, then narrows back at
    /// the decrease rate.
    /// </summary>
    private void UpdateFOV(float deltaGameTime)
    {
        if (fovTimeStamp < 0f)
        {
            return;
        }

        fovTimeStamp += deltaGameTime;
        GlobalGameplaySettings.BoostFOVSettings settings = GlobalGameplaySettings.Values.BoostFOV;
        if (fovTimeStamp < GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostMotionDuration)
        {
            fovPercentage = Mathf.Min(fovPercentage + settings.boostFOVIncreaseRate * deltaGameTime, 1f);
        }
        else
        {
            fovPercentage = Mathf.Max(fovPercentage - settings.boostFOVDecreaseRate * deltaGameTime, 0f);
            if (fovPercentage == 0f)
            {
                fovTimeStamp = -1f;
            }
        }

        cam.fieldOfView = baseFieldOfView + settings.boostFOV * fovPercentage;
    }
}
