/*
 * Pickup that uses the chest particle effect, set once the base Start has run.
 */
using UnityEngine;

public class ChestPickupComponent : BasePickupComponent {
	
	protected override void Start ()
	{
		base.Start();
        if (lib != null)
            particleResource = lib.GetPrefabsByName("r_Particles_Chest");
	}
}
