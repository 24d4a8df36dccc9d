using UnityEngine;

public partial class AirplaneMotionHandler
{
    private const float IdleOscillationHeight = 0.1f;
    private const float IdleOscillationRoll = 3f;
    private const float IdleOscillationSpeed = 2f;
    private const float ForceBoosterPitch = 30f;

    /// <summary>
    /// A slow bob and roll of the mesh while flying, on game time.
    /// </summary>
    private void UpdateIdleOscillation(out Vector3 offset, out Quaternion rotationOffset)
    {
        float t = GameSpeedController.globalGameTime * IdleOscillationSpeed;
        offset = new Vector3(0f, Mathf.Sin(t) * IdleOscillationHeight, 0f);
        rotationOffset = Quaternion.Euler(0f, 0f, Mathf.Sin(t * 0.5f) * IdleOscillationRoll);
    }

    /// <summary>
    /// Two steps the same way within the reaction time (upward only, when the settings say so)
    /// roll the mesh once around its length, sideways steps toward their side. The roll lasts
    /// barrelRollDuration, shortened as the game speeds up but never below barrelRollDurationMin,
    /// and is announced as a world event.
    /// </summary>
    private void UpdateBarrelRol(Vector3 steerDirection, out Vector3 offset, out Quaternion rotationOffset)
    {
        offset = Vector3.zero;
        Vector2 steer = new Vector2(steerDirection.x, steerDirection.y);

        if (!CheckBarrelRollBusy() && (steer.x != 0 || steer.y != 0))
        {
            bool isCombo = barrelRollTimestamp != -1
                && Time.realtimeSinceStartup - barrelRollTimestamp <= settings.barrelRollReactionTime
                && steer.x == barrelRollFirstTimeDir.x && steer.y == barrelRollFirstTimeDir.y
                && (!settings.barrelRollComboUpOnly || steer.y > 0);

            if (isCombo)
            {
                barrelRollTimestamp = -1;
                barrelRollLerpT = 0;
                barrelRollRemainingTime = Mathf.Max(settings.barrelRollDuration / Mathf.Max(GameSpeedController.globalGameSpeed, 1f), settings.barrelRollDurationMin);
                barrelRollTargetRotation = steer.x > 0 ? -360f : 360f;
                if (worldEventController != null)
                {
                    worldEventController.NotifyWorldEvent(WorldEventType.playerBarrelRoll, parent);
                }
            }
            else
            {
                barrelRollTimestamp = Time.realtimeSinceStartup;
                barrelRollFirstTimeDir = steer;
            }
        }

        if (!CheckBarrelRollBusy())
        {
            rotationOffset = Quaternion.identity;
            return;
        }

        // The progress grows by the share of the remaining time used up this update.
        barrelRollLerpT = barrelRollRemainingTime > deltaTime ? barrelRollLerpT + (1f - barrelRollLerpT) * deltaTime / barrelRollRemainingTime : 1f;
        barrelRollRemainingTime -= deltaTime;
        rotationOffset = Quaternion.Euler(0f, 0f, barrelRollTargetRotation * MathHelper.EaseInOutQ(barrelRollLerpT));

        if (barrelRollLerpT >= 1f)
        {
            barrelRollLerpT = -1;
        }
    }

    /// <summary>
    /// After a wind gust the mesh pitches up or down with the gust and back again over
    /// forceboosterFXDuration.
    /// </summary>
    private void UpdateForceBoosterMotion(out Vector3 offset, out Quaternion rotationOffset)
    {
        offset = Vector3.zero;
        rotationOffset = Quaternion.identity;
        if (forceBoosterTimestamp == -1)
        {
            return;
        }

        float progression = (GameSpeedController.globalGameTime - forceBoosterTimestamp) / settings.forceboosterFXDuration;
        if (progression >= 1f)
        {
            forceBoosterTimestamp = -1;
            return;
        }

        float pitch = Mathf.Sin(progression * Mathf.PI) * ForceBoosterPitch;
        rotationOffset = Quaternion.Euler(forceBoosterIsPositive ? -pitch : pitch, 0f, 0f);
    }
}
