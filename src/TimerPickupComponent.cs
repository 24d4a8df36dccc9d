/*
 * A pickup that, after the base Start, uses the PickupTimer sound and, when lib exists, the
 * r_Particles_Coins particle prefab.
 */
using UnityEngine;

public class TimerPickupComponent : BasePickupComponent
{
    public TimerPickupComponent()
    {
    }

    protected override void Start()
    {
        base.Start();
        audioResourceName = "PickupTimer";
        if (lib != null)
        {
            particleResource = lib.GetPrefabsByName("r_Particles_Coins");
        }
    }
}
