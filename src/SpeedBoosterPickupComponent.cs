/*
 * A pickup whose Init can take its classification from customParam. On trigger, after the base
 * pickup handling, it passes that classification to the player's booster handler. Start sets the
 * PickupRocket sound and, when lib exists, the r_Particles_SpeedBooster particles.
 */
using UnityEngine;

public class SpeedBoosterPickupComponent : BasePickupComponent
{
    public SpeedBoosterPickupComponent()
    {
    }

    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        base.Init(type, customParam);

        if (customParam != null)
        {
            // Only a boxed PickupClassification is accepted; a null or any other type keeps the
            // existing classification.
            if (customParam.GetType() == typeof(PickupClassification))
            {
                classification = (PickupClassification)customParam;
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        audioResourceName = "PickupRocket";
        if (lib != null)
        {
            particleResource = lib.GetPrefabsByName("r_Particles_SpeedBooster");
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);
        if (playerController != null)
        {
            playerController.boosterHandler.IncreaseBoosters(classification);
        }
    }
}
