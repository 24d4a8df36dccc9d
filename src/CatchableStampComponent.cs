/*
 * Stamp pickup that shares the pigeon particle prefab name; it sets its names before base.Start
 * and reports no mission progress.
 */
using UnityEngine;

public class CatchableStampComponent : BaseCatchableComponent
{
    protected override void Start()
    {
        this.audioResourceName = "PigeonPickupSound";
        this.particlePrefabName = "r_Particles_Catchable_Pigeon";
        base.Start();
    }

    protected override void SetMissionProgress() { }
}
