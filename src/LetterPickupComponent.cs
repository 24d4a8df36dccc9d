/*
 * A pickup that, after the base Start, uses the r_Particles_Letters prefab as its particle
 * resource when lib is available.
 */
using UnityEngine;

public class LetterPickupComponent : BasePickupComponent
{
    public LetterPickupComponent()
    {
    }

    protected override void Start()
    {
        base.Start();
        if (lib != null)
        {
            particleResource = lib.GetPrefabsByName("r_Particles_Letters");
        }
    }
}
