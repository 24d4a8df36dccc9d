/*
 * Spawns a named particle effect at this object's position and rotation when a matching event
 * fires. The prefab is looked up through the gameplay FXController each time. A missing name,
 * controller or prefab makes the event do nothing.
 */
using UnityEngine;

public class ParticleEventListener : EventListener
{
    FXController fxController;
    public string ParticleName = "r_particle_water_burst";

    protected override void HandleEvent()
    {
        if (string.IsNullOrEmpty(this.ParticleName))
            return;

        this.fxController = GameplayAccesPoint.Instance.fxController;
        if (this.fxController == null)
            return;        

        GameObject prefab = this.fxController.GetPrefabsByName(this.ParticleName);
        if (prefab == null)
            return;

        GameObject particlesGO = (GameObject)Instantiate(prefab, this.transform.position, this.transform.rotation);

        //add script to destroy               
        ParticleSystem[] particles = particlesGO.GetComponentsInChildren<ParticleSystem>();
        // Each child system gets its own DestroyOnOutOfParticles, not the spawned root.
        foreach (ParticleSystem ps in particles)
        {
            ps.gameObject.AddComponent<DestroyOnOutOfParticles>();
        }
    }
}
