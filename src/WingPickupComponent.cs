/*
 * A pickup that, after the base Start, uses the PickupWing sound and, when lib exists, the
 * r_Particles_Coins particle prefab.
 */
using UnityEngine;

public class WingPickupComponent : BasePickupComponent
{
    public WingPickupComponent()
    {
    }

    protected override void Start()
    {
        base.Start();
        audioResourceName = "PickupWing";
        if (lib != null)
        {
            particleResource = lib.GetPrefabsByName("r_Particles_Coins");
        }
    }    
}
