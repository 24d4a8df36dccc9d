/*
 * An obstacle that breaks when the player flies into it while boosting or while a shield power-up
 * is busy; any other hit kills the player. Init caches the controllers, the Animation, the
 * particles and a child named "mesh". It also makes the object a trigger on the ControllerTrigger
 * layer and reports it to the world event controller. A break plays the "_Open" animation, a sound
 * and the particles, then hides the mesh and disables the colliders. Reset restores all of that so
 * the object can be reused.
 */
using System;
using UnityEngine;

public class BreakableObject : BaseFXComponent
{
    PlayerController playerController;
    CameraController cameraController;
    WorldEventController worldEventController;
    Animation myAnimation;
    ParticleSystem[] particles;
    GameObject meshGO;
    bool isBusy;
    public bool disableMesh = true;
    string audioFile;

    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        base.Init(type, customParam);

        this.playerController = GameplayAccesPoint.Instance.playerController;
        this.cameraController = GameplayAccesPoint.Instance.cameraController;
        this.myAnimation = this.gameObject.GetComponentInChildren<Animation>();

        // Only the first collider found becomes a trigger, while SetObjectState later toggles all
        // of them.
        Collider collider = this.gameObject.GetComponentInChildren<Collider>();
        if (collider != null)
            collider.isTrigger = true;

        this.particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        Transform found = TransformExtention.FindChildRecursively(this.transform, "mesh");
        if (found != null)
            meshGO = found.gameObject;

        // The break sound is picked by exact GameObject name, so any other name has no sound and
        // logs a warning when it breaks.
        if (this.name == "BreakablePaperPile") this.audioFile = "HitBreakablePaperStack";
        else if (this.name == "BreakableBox") this.audioFile = "HitBreakableCarbonBox";
        
        // Every child goes onto ControllerTrigger, so which colliders can enter is decided by that
        // layer's collision settings.
        GameObjectHelper.ApplyLayerRecursive(this.gameObject, LayerMask.NameToLayer("ControllerTrigger"));

        worldEventController = GameplayAccesPoint.Instance.worldEventController;
        if (worldEventController != null)
        {
            worldEventController.NotifyWorldEvent(WorldEventType.worldObjectEnabled, this.gameObject, WorldEventObjectType.breakableObject);
        }
    }

    private void SetObjectState(bool state)
    {
        if (this.disableMesh && this.meshGO != null)
            this.meshGO.SetActive(state);

        // Passing true includes inactive colliders, so re-enabling also reaches colliders that sit
        // under an inactive mesh.
        Collider[] cols = this.gameObject.GetComponentsInChildren<Collider>(true);
        foreach (Collider col in cols)
            col.enabled = state;
    }

    private void SetParticleState(bool state)
    {
        // Queries again with inactive children included, unlike the particles array cached in
        // Init.
        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem particle in particles)
            particle.enableEmission = state;
    }

    public override void Reset()
    {
        base.Reset();

        // Clearing removes the particles left from the last break before the object shows again.
        if (particles != null)
        {            
            foreach (ParticleSystem particle in particles)
                particle.Clear();
        }

        this.SetObjectState(true);
        this.SetParticleState(true);
        AnimationHelper.RewindAnimationByPartialName(myAnimation, "_Bounce");

        if (worldEventController != null)
        {
            worldEventController.NotifyWorldEvent(WorldEventType.worldObjectDisabled, this.gameObject, WorldEventObjectType.breakableObject);
        }

        this.isBusy = false;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (this.isBusy == true)
            return;

        if (this.playerController == null || this.cameraController == null)        
            return;        

        // Collisions in any state other than flyingNormal are ignored.
        if (this.playerController.currentState != AirplaneState.flyingNormal)
            return;
        //I know HACK but it works :P)
        if (this.playerController.motionHandler.CheckBoostMotionBusy() || (this.playerController.powerUpHandler.PowerUpType == PowerUpTypes.Shield && this.playerController.powerUpHandler.activePowerUp.isBusy))
        {
            // Breaking needs either the boost motion to be running or an active Shield power-up
            // that reports busy; anything else counts as a fatal hit.
            this.cameraController.ApplyCameraShake(0.5f);

            AnimationHelper.PlayAnimationByPartialName(myAnimation, "_Open", GameSpeedController.globalGameSpeed);

            if (!string.IsNullOrEmpty(audioFile))
            {
                AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, this.audioFile, 2f);
                
            }
            else { Jets.LogWarning("AudioFile == Null or Empty please look at this", this); }

            if (this.particles != null)
            {
                foreach (ParticleSystem particle in particles)
                    particle.Play();
            }

            // Disabling the colliders stops the same pass from triggering a second time.
            this.SetObjectState(false);

            if (worldEventController != null)
            {
                worldEventController.NotifyWorldEvent(WorldEventType.breakObject, this.gameObject);
            }
        }
        else
        {
            // Without boost or shield the hit kills the player, and the object only bounces and
            // stays intact.
            this.playerController.Die();

            AnimationHelper.PlayAnimationByPartialName(myAnimation, "_Bounce", GameSpeedController.globalGameSpeed);
        }
    }
}
