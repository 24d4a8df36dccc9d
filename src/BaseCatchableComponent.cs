/*
 * Base class for pickups caught by flying through them. Start resolves the particle prefab from
 * particlePrefabName, so a subclass must set that name before it calls base.Start. Start also
 * turns the collider into a trigger and caches the mission controller. Entering the trigger runs
 * the base pickup handling first and then the SetMissionProgress hook.
 */
using System.Collections;
using UnityEngine;

public class BaseCatchableComponent : BasePickupComponent
{
    protected string particlePrefabName;
    protected MissionController missionController;

    protected override void Start()
    {
        base.Start();
        if (this.lib != null)
        {
            this.particleResource = this.lib.GetPrefabsByName(this.particlePrefabName);
        }

        Collider collider = this.GetComponent<Collider>();
        if (collider != null)
            collider.isTrigger = true;

        this.missionController = GameplayAccesPoint.Instance.missionController;
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);
        this.SetMissionProgress();
    }

    protected virtual void SetMissionProgress() { }

    protected override void PlaySound()
    {
        base.PlaySound();
    }

    protected virtual GameObject SpawnParticles()
    {
        if (this.particleResource != null)
        {
            // Returns null when no prefab was found; a spawned effect removes itself through
            // DestroyOnOutOfParticles.
            GameObject particlesGO = (GameObject)Instantiate(this.particleResource, this.transform.position, Quaternion.identity);
            particlesGO.AddComponent<DestroyOnOutOfParticles>();
            return particlesGO;
        }

        return null;
    }

    protected virtual IEnumerator Animate()
    {
        while (this.lerp < 1)
        {
            // Lerp grows by ten times the smoothed frame time and is clamped at 1. At 60 fps each
            // frame adds about 0.17, so the shrink lasts about six frames.
            this.lerp = Mathf.Min(this.lerp + Time.smoothDeltaTime * 10f, 1);
            this.transform.localScale = this.initialScale * MathHelper.EaseInQ(1 - this.lerp, 0, 1, 1);
            yield return null;
        }
    }
}
