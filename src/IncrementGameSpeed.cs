/*
 * Turns key releases into game speed changes and a player collider toggle, taking the speed
 * controller once from a shared access point in Start. Only one key is handled per frame, checked
 * in the order Space, Q, W, E.
 */
using UnityEngine;

public class IncrementGameSpeed : MonoBehaviour
{
    private GameSpeedController gameSpeedController;
    /// <summary>
    /// When false, the next Space sets speed 3; when true, it sets 1.
    /// </summary>
    private bool toggle;

    void Start()
    {
        gameSpeedController = GameplayAccesPoint.Instance.gameSpeedController;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            if (gameSpeedController != null)
            {
                gameSpeedController.SetGameSpeed(toggle ? 1 : 3);
            }
            // Flips even when no controller was found, keeping the Space alternation going.
            toggle = !toggle;
        }
        else if(Input.GetKeyUp(KeyCode.Q))
        {
            if (gameSpeedController != null)
            {
                // Relative to the static speed, for example 3 becomes 4, with no bound checked
                // here.
                gameSpeedController.SetGameSpeed(GameSpeedController.globalGameSpeed + 1);
            }
            // Resetting means the next Space sets speed 3.
            toggle = false;
        }
        else if (Input.GetKeyUp(KeyCode.W))
        {
            if (gameSpeedController != null)
            {
                gameSpeedController.SetGameSpeed(GameSpeedController.globalGameSpeed - 1);
            }
            toggle = false;
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                // Only the first collider found on the player or its children is toggled.
                Collider collider = player.GetComponentInChildren<Collider>();
                if (collider != null)
                {
                    collider.enabled = !collider.enabled;
                }
            }
        }
    }
}
