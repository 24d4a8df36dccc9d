using UnityEngine;

public partial class SurvivalMissionHandler
{
    /// <summary>
    /// A timer pickup puts TimeAddedPerPickup seconds on the running clock, which holds at most
    /// MaxTimePickedUp, and shows the added seconds on the HUD.
    /// </summary>
    private void AddTime()
    {
        if (!timerRunning)
        {
            return;
        }

        currentTime = Mathf.Min(currentTime + timeAddedPerPickup, maxTime);
        UpdateTimerLabel(currentTime);

        if (guiState != null && guiState.hud != null && guiState.hud.timeAddedLabel != null)
        {
            guiState.hud.timeAddedLabel.text = "+" + timeAddedPerPickup;
            parent.StartCoroutine(PlayAnimation());
        }
    }
}
