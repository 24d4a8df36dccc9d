/*
 * Pigeon pickup; it sets its sound and particle names before base.Start and reports no mission
 * progress when caught.
 */
using UnityEngine;

public class CatchablePigeonComponent : BaseCatchableComponent
{
    protected override void Start()
    {
        this.audioResourceName = "BounceHitPigeon";
        this.particlePrefabName = "r_Particles_Catchable_Pigeon";
        base.Start();
    }

    protected override void SetMissionProgress() { }
}
