using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game clock. Each frame it raises the game speed toward its maximum, advances globalGameTime
/// by the frame time times globalGameSpeed, and hands the times to every game-time listener in the
/// scene. While paused the clock stands still.
/// </summary>
public class GameSpeedController : BaseController
{
    public static float globalGameSpeed = 1f;
    public static float globalGameTime = 0f;

    /// <summary>
    /// Game time that ignores the game speed, still stopped by pausing.
    /// </summary>
    private float speedIndipendantGameTime = 0f;
    private List<MonoBehaviour> listeners;

    public override void Awake()
    {
        base.Awake();
        GameplayAccesPoint.Instance.gameSpeedController = this;

        globalGameSpeed = GlobalGameplaySettings.Values.GameSpeed.StartGameSpeed;
        globalGameTime = 0f;
    }

    public void SetGameSpeed(float speed)
    {
        globalGameSpeed = speed;
    }

    void Update()
    {
        // Initializing enables the controller even when it was paused before, so the flag decides.
        if (isPaused)
        {
            return;
        }

        // Listeners are collected on the first tick, when the game state has set up every
        // controller.
        if (listeners == null)
        {
            listeners = GameObjectHelper.GetMonoBehavioursByInterface<IGameTimeListener>();
        }

        GlobalGameplaySettings.GameSpeedSettings settings = GlobalGameplaySettings.Values.GameSpeed;
        if (globalGameSpeed < settings.MaxGameSpeed)
        {
            globalGameSpeed = Mathf.Min(globalGameSpeed + settings.IncrementSpeedOverTime * Time.deltaTime, settings.MaxGameSpeed);
        }

        float deltaGameTime = Time.deltaTime * globalGameSpeed;
        globalGameTime += deltaGameTime;
        speedIndipendantGameTime += Time.deltaTime;

        for (int i = 0; i < listeners.Count; i++)
        {
            // Destroyed listeners compare equal to null and are skipped.
            if (listeners[i] != null)
            {
                ((IGameTimeListener)listeners[i]).UpdateGameTime(globalGameTime, deltaGameTime, speedIndipendantGameTime);
            }
        }
    }
}
