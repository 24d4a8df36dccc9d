/*
 * Dispatches world events. It registers itself on the shared access point in Awake. Every event is
 * passed to the mission controller and power-up handler of the parent game state set by SetParent,
 * and certain types then go to dedicated handlers. Each handler casts sender and customParam to
 * the types that event carries and passes them on to the parent game state, the player controller
 * or the session data controller.
 */
using UnityEngine;

public class WorldEventController : BaseController
{
    private JetsGameState parent;

    //--------------------------------------------------------------------
    // MonoBehaviour
    //--------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        // Registering in Awake makes this controller reachable through the access point for other
        // objects.
        GameplayAccesPoint.Instance.worldEventController = this;
    }

    public void SetParent(JetsGameState parent)
    {
        this.parent = parent;
    }

    public void NotifyWorldEvent(WorldEventType type, object sender, object customParam = null)
    {
        // Every type reaches these two listeners first; types without a case below go only to
        // them.
        Notify_Always(type, sender, customParam);

        switch (type)
		{
            case WorldEventType.forceTriggered:
                HandleEvent_ForceTriggered(sender, customParam);
                break;
            case WorldEventType.playerPickup:
                HandleEvent_Pickup(sender, customParam);                        
                break;
            case WorldEventType.playerDied:
                HandleEvent_PlayerDied(sender, customParam);                    
                break;
            case WorldEventType.playerBounced:
                HandleEvent_PlayerBounced(sender, customParam);
                break;
            case WorldEventType.playerCollide:
                HandleEvent_PlayerCollide(sender, customParam);
                break;
        }
    }

    //--------------------------------------------------------------------
    // Notify: Event handlers
    //--------------------------------------------------------------------
    private void Notify_Always(WorldEventType type, object sender, object customParam)
    {
        parent.missionController.NotifyWorldEvent(type, sender, customParam);
        parent.playerController.powerUpHandler.NotifyWorldEvent(type, sender, customParam);
    }

    private void HandleEvent_ForceTriggered(object sender, object customParam)
    {
        // This event needs a ForceTriggerFX sender and a boxed Vector3 param; a null param throws
        // when unboxed.
        GameplayAccesPoint.Instance.playerController.NotifyForceTriggered((ForceTriggerFX)sender, (Vector3)customParam);
    }

    private void HandleEvent_Pickup(object sender, object customParam)
    {
        // The pickup info rides in customParam and the picked-up object is the sender; other types
        // throw InvalidCastException.
        ResourcePickupInfo resourcePickupInfo = (ResourcePickupInfo)customParam;
        GameObject pickupGO = (GameObject)sender;

        parent.NotifyPlayerPickup(resourcePickupInfo, pickupGO);
    }

    private void HandleEvent_PlayerDied(object sender, object customParam)
    {
        // Only the session data controller is told; the parent game state is not.
        GameplayAccesPoint.Instance.gameSessionDataController.NotifyPlayerDied();
    }

    private void HandleEvent_PlayerCollide(object sender, object customParam)
    {
        // The sender is the Collision and customParam the forward vector; the game state hears of
        // it before the player controller does.
        var collision = (Collision)sender;
        var forward = (Vector3)customParam;

        parent.NotifyPlayerCollide(collision, forward);

        GameplayAccesPoint.Instance.playerController.NotifyPlayerCollide(collision, forward);
    }

    private void HandleEvent_PlayerBounced(object sender, object customParam)
    {
        // Same payload as a collision but routed to the bounce handlers, again game state first.
        var collision = (Collision)sender;
        var forward = (Vector3)customParam;

        parent.NotifyPlayerBounce(collision, forward);

        GameplayAccesPoint.Instance.playerController.NotifyPlayerBounce(collision, forward);
    }	
}
