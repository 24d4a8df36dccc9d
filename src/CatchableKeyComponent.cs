/*
 * Key pickup; it sets its sound and particle prefab names before base.Start, which resolves them.
 */
using UnityEngine;

public class CatchableKeyComponent : BaseCatchableComponent
{
    protected override void Start()
    {
        this.audioResourceName = "PickupKey";
        this.particlePrefabName = "r_Particles_Catchable_Key";
        base.Start();
    }
}
