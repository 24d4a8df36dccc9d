/*
 * Tracks a player's life count, clamped to between zero and a maximum, and invokes the player
 * controller's OnLivesUp event when it reaches zero. Ribbon children with "Bow" in their name act
 * as life markers: all are hidden, then the first Lives of them are shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class PlayerLivesHandler
{
    public int Lives = 1;
    private List<GameObject> liveRibbons = null;
    private int maxLives = 1;


    public PlayerLivesHandler()
    {

    }

    public void DecreaseLives()
    {
        Lives--;
        // A call made at zero drops Lives to -1, which the clamp turns back to 0, so OnLivesUp
        // fires again on each further call.
        CheckLives();
    }

    private void GetLiveRibbons()
    {
        // Get all ribbons: 
        Transform ribbonGroup = GameObjectHelper.FindChildByName(GameplayAccesPoint.Instance.playerController.playerGO, "Ribbon01").transform;

        this.liveRibbons = new List<GameObject>();

        // Get all bow ribbons: 
        foreach (Transform ribbon in ribbonGroup)
        {
            if (ribbon.name.Contains("Bow"))
            {
                this.liveRibbons.Add(ribbon.gameObject);
            }
        }
    }

    private void CheckLives()
    {
        // Check for lives, and clamp: 
        this.Lives = Mathf.Clamp(this.Lives, 0, maxLives);

        if (Lives == 0 && GameplayAccesPoint.Instance.playerController.OnLivesUp != null)
        {
            GameplayAccesPoint.Instance.playerController.OnLivesUp.Invoke();
        }
    }

    private void HandleVisualLiveLoss()
    {
        // If we can find bows, check for Lives: 
        if (liveRibbons != null)
        {
            // Hide all ribbons: 
            foreach (GameObject ribbon in liveRibbons)
            {
                ribbon.SetActive(false);
            }

            // Show all available lives: 
            for (int i = 0; i < Lives; i++)
            {
                // This needs Lives to be no more than the number of bows gathered, or the index
                // runs past the list.
                liveRibbons[i].SetActive(true);
            }
        }
        else
        {
            Jets.LogError("Could not find any bows man!");
        }
    }
}
