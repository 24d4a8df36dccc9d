/*
 * Drives a wind force zone: when the plane enters its trigger, it raises a forceTriggered world
 * event carrying a push vector. It also manages the zone's particles and animations. Init must run
 * first. It enables the colliders and emission, collects the effects, finds the player and the
 * Trigger child, stretches ColliderOrigin by ColliderLenght and builds the Environment_Chunks
 * mask. Explosive zones hold their effects until the plane comes within ten units, then play them
 * once until Reset. On respawn, the zone removes itself if it lies inside the cleared range ahead
 * of the player.
 */
using UnityEngine;

public class ForceTriggerFX : BaseFXComponent 
{
    [HideInInspector]
    private int             force = 2;

    public int Force
    {
        get { return force; }
        set { force = value; }
    }

    private const float  explosionRange = 10;

    private int      layerMask;
    private Vector3  planePos;
    private int       colliderLenght;
       
    [SerializeField]
    private bool               isExplosive = false;
    private bool            isInrange   = false;
    private Transform       myTransform;
    private Transform       airplaneTransform;
    private ParticleSystem[] particles;
    private Animation[] animations;
    private Collider trigger;

    void OnTriggerEnter(Collider collider)
    {
        // WindBooster plays only when the entering collider points upward; the force event is
        // raised either way.
        if (collider.transform.forward.y > 0)
        {
            AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "WindBooster", 1f);
        }

        planePos = GameplayAccesPoint.Instance.playerController.playerTransform.position;
        ForceInDirection();
    }

    void ForceInDirection()
    {
        RaycastHit hit;
        Vector3 dir = this.trigger.transform.forward;
        Debug.DrawRay(planePos, dir, Color.red, 100);
        // Zeroing z keeps the push sideways and vertical. A trigger forward of (0, 0.6, 0.8) gives
        // a direction of (0, 0.6, 0), which is not renormalized.
        dir.z = 0;

        if (Physics.Raycast(planePos, dir, out hit, explosionRange, layerMask))
        {
            Jets.Log("Hit!", hit.collider.gameObject);
            float hitDistance = hit.distance;

            // A chunk wall within four units along the push lowers the force to 1. The lowered
            // value is kept for later triggers unless Force is set again.
            if (hitDistance <= 4)
            {
                force = 1;
            }
        }
        
        AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "SpeedUpPlane", 1f);
        // With the default force of 2, the example direction above yields a payload of (0, 1.2,
        // 0).
        GameplayAccesPoint.Instance.worldEventController.NotifyWorldEvent(WorldEventType.forceTriggered, this, dir * force);
    }

    public int ColliderLenght
    {
        get { return colliderLenght; }
        set { colliderLenght = value; }
    }
    
    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        SetCollidersState(true);
        SetParticleSystemState(true);
        CollectParticlesAndAnimations();

        myTransform = transform;
        GameObject airplane = GameObject.FindGameObjectWithTag("Player");
        if (airplane != null)
        {
            airplaneTransform = airplane.transform;
        }

        this.trigger = transform.FindChildRecursively("Trigger").GetComponent<Collider>();

        if (trigger != null)
        {
           // Making the Trigger child a trigger means the plane's entry reaches OnTriggerEnter
           // instead of being blocked.
           trigger.isTrigger = true;
        }

        GameObject colliderOrigin = gameObject.FindChildByName("ColliderOrigin");
        if (colliderOrigin != null)
        {
            // Only the y scale changes, so ColliderLenght 5 stretches the collider origin five
            // times along its local y axis.
            colliderOrigin.transform.localScale = new Vector3(1, colliderLenght, 1);           
        }
        else
        {
            Jets.LogWarning("The selected object has no colliderorigin object so it can't be scaled right, ask Sam for fix");
        }

        layerMask = 1 << LayerMask.NameToLayer("Environment_Chunks");
    }

    public override void NotifyPlayerRespawn(Vector3 newPlayerPos, float clearRange)
    {
        // Colliders and emission are switched off around the removal check and back on afterwards.
        // Destroy takes effect after the frame, so the re-enabling still runs on a removed zone.
        SetCollidersState(false);
        SetParticleSystemState(false);

        var ghostLocation = newPlayerPos;
        // With the player at z 100 and clearRange 20, the cleared zone reaches z 120. A zone whose
        // bounds start at z 115 is destroyed; one starting at z 130 is kept.
        ghostLocation.z += clearRange;
        RemovePropsTillGhostLocation(ghostLocation);

        SetCollidersState(true);
        SetParticleSystemState(true); 
    }

    void SetCollidersState(bool state)
    {
        Collider[] colliders = this.gameObject.GetComponentsInChildren<Collider>(true);
        foreach(var item in colliders)
            item.enabled = state;
    }

    void SetParticleSystemState(bool state)
    {
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        foreach(var item in particleSystems)
            item.enableEmission = state;
    }

    void RemovePropsTillGhostLocation(Vector3 newPlayerPos)
    {
        var boundingBox = gameObject.GetAABoundingBox(true);
        if (boundingBox.min.z > newPlayerPos.z)
            return;

        Destroy(gameObject);
    }

    public override void Reset()
    {
        base.Reset();
        // Clearing isInrange lets an explosive zone fire its effects again on the next approach.
        isInrange = false;

        if (particles != null)
        {
            foreach (ParticleSystem particle in particles)
            {
                if (particle == null)
                    continue;
                
                particle.Stop();
                particle.Clear();
            }
        }

        if (animations != null)
        {
            foreach (Animation anim in animations)
            {
                if (anim == null)
                    continue;

                anim.Stop();
                anim.Rewind();
            }
        }
    }

    void CollectParticlesAndAnimations()
    {
        particles = GetComponentsInChildren<ParticleSystem>(true);
        animations = GetComponentsInChildren<Animation>(true);

        foreach (ParticleSystem particle in particles)
        {
            if (particle == null)
                continue;

            // Explosive effects are stopped, cleared and kept from auto-playing until the plane is
            // near. The others are pre-simulated by one second so they appear already running.
            if (isExplosive)
            {
                particle.Stop();
                particle.Clear();
                particle.playOnAwake = false;
            }
            else
            {
                particle.Simulate(1);
                particle.Play();
            }
        }
    }

    void SetParticleColor(Color color)
    {
        if (particles != null)
        {
            foreach (ParticleSystem particle in particles)
            {
                if (particle == null)
                    continue;

                particle.startColor = color;            
            }
        }
    }

    void Update()
    {
        // Nothing runs until Init has collected the particle systems.
        if (particles == null)
        {
            return;
        }

        if (isExplosive && airplaneTransform != null && !isInrange)
        {
            // The gap is measured along z only and is signed, so a plane that has already passed
            // the zone also triggers it.
            if (myTransform.position.z - airplaneTransform.position.z < explosionRange)
            {
                isInrange = true;

                foreach (ParticleSystem particle in particles)
                {
                    if (particle == null)
                        continue;

                    particle.Play();
                }

                foreach (Animation anim in animations)
                {
                    if (anim == null)
                        continue;

                    // Only Animations on objects tagged Explosion play, each of their states in
                    // turn.
                    if (anim.gameObject.tag == "Explosion")
                    {
                        foreach (AnimationState animState in anim)
                        {
                            anim.Play(animState.name);
                        }
                    }
                }
            }
        }
    }
}
