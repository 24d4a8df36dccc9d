/*
 * Maps string event keys to effects (an audio clip, an animation and a particle prefab) and fires
 * them when a matching Messenger message arrives. Awake builds the key lookup and subscribes on a
 * channel named from ObjectIdentifier. If RequireGameObjectMatch is set, it also subscribes on a
 * shared channel whose messages carry a target GameObject, and each controller discards messages
 * aimed elsewhere. Every path ends in TriggerEventWithParams, which runs audio, animation and
 * particles in that order. OnDestroy removes the listeners under the same non-empty condition that
 * Awake used to add them.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
public class EffectEvent
{
    public string EventKey;

    // Animation
    public AnimationClip AnimationClip;

    // Audio
    public AudioClip AudioClip;

    // Particles
    public Transform ParticleParent; // Can be nulls
    public GameObject ParticleSystem;
}

/// <summary>
/// Per-trigger options; the triggers without parameters pass a fresh instance with
/// AnimationDuration 0.
/// </summary>
public class EventParams
{
    // Animation
    public float AnimationDuration = 0;
}

public class EffectEventController : MonoBehaviour
{
    // Use this to make the controller only respond to the Trigger(gameObject) method
    public bool RequireGameObjectMatch = false;

    public EffectEvent[] EffectEvents;

	/// <summary>
	/// Taken from the same GameObject in Awake. Effect animations are played through it, and it
	/// stays null when that component is absent.
	/// </summary>
	private AnimationController animationController = null;

    public string ObjectIdentifier = "NoIdentifier";

    // My targets
    private string myTargetKey;
    /// <summary>
    /// These keys are built in Awake and reused in OnDestroy, so ObjectIdentifier must not change
    /// between them.
    /// </summary>
    private string myTargetKeyWithParams;

    // Broadcasts to all components with event controllers
    public const string EffectEventMessageType = "EffectEvent";
    public const string EffectEventWithParamsMessageType = "EffectEventWithParams";

    /// <summary>
    /// EventKey-to-event lookup filled in Awake; the first event with a given key wins.
    /// </summary>
    Dictionary<string, EffectEvent> orderedEffectEvents = new Dictionary<string, EffectEvent>();

	void Awake()
	{
		animationController = GetComponent<AnimationController>();

        // For ObjectIdentifier "Door" this gives "EffectEvent Door", the channel the static
        // TriggerEvent(target, key) broadcasts on.
        myTargetKey = EffectEventMessageType + ' ' + ObjectIdentifier;
        myTargetKeyWithParams = EffectEventWithParamsMessageType + ' ' + ObjectIdentifier;

		if(EffectEvents != null && EffectEvents.Length > 0)
        {
            if (RequireGameObjectMatch)
            {
                // Every controller with this flag hears every GameObject-targeted broadcast;
                // TriggerMyEvent filters by instance.
                Messenger.AddListener<string, GameObject>(EffectEventMessageType, TriggerMyEvent);
                Messenger.AddListener<string, GameObject, EventParams>(EffectEventWithParamsMessageType, TriggerMyEventWithParams);
            }

            // The identifier channels are subscribed whether or not RequireGameObjectMatch is set.
            Messenger.AddListener<string>(myTargetKey, TriggerEvent);
            Messenger.AddListener<string, EventParams>(myTargetKeyWithParams, TriggerEventWithParams);

            foreach (var effectEvent in EffectEvents)
            {
                if (effectEvent.AnimationClip != null)
                {
                    if (!animationController)
                    {
                        Jets.LogError("Detected AnimationClip in EffectEvent '" + effectEvent.EventKey + "', but AnimationController component is missing!");
                    }

                    // Registered under EventKey rather than the clip's name, so
                    // PlayAnimation(EventKey) finds it. This happens even when only the error
                    // above was logged.
                    animation.AddClip(effectEvent.AnimationClip, effectEvent.EventKey);
                }

                // A later event with a repeated key is logged and left out of the lookup.
                if (orderedEffectEvents.ContainsKey(effectEvent.EventKey))
                {
                    Jets.LogError("EffectEvent '" + effectEvent.EventKey + "' has a duplicate EventKey");
                }
                else
                {
                    orderedEffectEvents.Add(effectEvent.EventKey, effectEvent);
                }
            }
        }
	}

    void OnDestroy()
    {
        if (EffectEvents == null || EffectEvents.Length == 0)
        {
            return;
        }

        // Messenger.RemoveListener() does not like listener removals if not defined in scope
        if (RequireGameObjectMatch && Messenger.eventTable.ContainsKey(EffectEventMessageType))
        {
            Messenger.RemoveListener<string, GameObject>(EffectEventMessageType, TriggerMyEvent);
            Messenger.RemoveListener<string, GameObject, EventParams>(EffectEventWithParamsMessageType, TriggerMyEventWithParams);
        }
        
        // Checking eventTable first keeps RemoveListener from being called for a channel that is
        // no longer registered.
        if (Messenger.eventTable.ContainsKey(myTargetKey))
        {
            Messenger.RemoveListener<string>(myTargetKey, TriggerEvent);
            Messenger.RemoveListener<string, EventParams>(myTargetKeyWithParams, TriggerEventWithParams);
        }
    }

    /// <summary>
    /// Broadcast can be used to send events to specific targets. The target key is based on
    /// string combination 'EffectEvent {0}'.
    /// </summary>
    public static void TriggerEvent(string target, string eventKey)
    {
        // Trigger events defined in this script
        Messenger.Broadcast<string>(EffectEventMessageType + ' ' + target, eventKey);
    }
    /// <summary>
    /// Same addressing as the overload above, but on the "EffectEventWithParams" channel so the
    /// parameters travel with the key.
    /// </summary>
    public static void TriggerEvent(string target, string eventKey, EventParams eventParams)
    {
        // Trigger events defined in this script
        Messenger.Broadcast<string, EventParams>(EffectEventWithParamsMessageType + ' ' + target, eventKey, eventParams);
    }

	/// <summary>
	/// Static method for easy handling effect events where triggering objects target is unknown
	/// ex. when triggering events on destructor which does not know how it is being targeted.
	/// </summary>
	/// <param name="targetGameObject">Target gameObject</param>
	/// <param name="eventKey">Event key.</param>
    public static void TriggerEvent(GameObject targetGameObject, string eventKey)
    {
        // Goes out on the shared channel; only controllers with RequireGameObjectMatch listen
        // there.
        Messenger.Broadcast<string, GameObject>(EffectEventMessageType, eventKey, targetGameObject);
    }
    public static void TriggerEvent(GameObject targetGameObject, string eventKey, EventParams eventParams)
    {
        Messenger.Broadcast<string, GameObject, EventParams>(EffectEventWithParamsMessageType, eventKey, targetGameObject, eventParams);
    }

    void TriggerMyEvent(string eventKey, GameObject targetGameObject)
    {
        // Compares instances, so a message for another object, or for null, is dropped.
        if (this.gameObject != targetGameObject)
        {
            return;
        }

        TriggerEvent(eventKey);
    }

    void TriggerMyEventWithParams(string eventKey, GameObject targetGameObject, EventParams eventParams)
    {
        if (this.gameObject != targetGameObject)
        {
            return;
        }

        TriggerEventWithParams(eventKey, eventParams);
    }

	void TriggerEvent(string eventKey)
    {
        // Routes through the parameter path with defaults, so both entry points share one
        // implementation.
        TriggerEventWithParams(eventKey, new EventParams());
    }

    void TriggerEventWithParams(string eventKey, EventParams eventParams)
    {
        // Unknown keys are ignored silently, so controllers sharing an identifier react only to
        // the keys they define.
        if (!orderedEffectEvents.ContainsKey(eventKey))
        {
            return;
        }

        var effectEvent = orderedEffectEvents[eventKey];

        PlayAudioIfNeeded(effectEvent, eventParams);
        // PlayAnimation gets no duration here, so the clip uses its stored wrap mode and the idle
        // is queued behind it.
        PlayAnimationIfNeeded(effectEvent, eventParams);
        EmitParticlesIfNeeded(effectEvent, eventParams);
    }

    void PlayAudioIfNeeded(EffectEvent effectEvent, EventParams eventParams)
    {
        if (effectEvent.AudioClip == null)
        {
            return;
        }

        // Played by clip name on the GameSceneFX channel, not by clip reference.
        AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, effectEvent.AudioClip.name, 1f, false, 0f, 1f);
    }

    void PlayAnimationIfNeeded(EffectEvent effectEvent, EventParams eventParams)
    {
        if (effectEvent.AnimationClip == null)
        {
            return;
        }

        // Animations are played through the AnimationController component
        if (!animationController)
        {
            Jets.LogError("Detected AnimationClip in EffectEvent '" + effectEvent.EventKey + "', but AnimationController component is missing!");
            return;
        }

        animationController.PlayAnimation(effectEvent.EventKey);
    }

    void EmitParticlesIfNeeded(EffectEvent effectEvent, EventParams eventParams)
    {
        if (effectEvent.ParticleSystem == null)
        {
            return;
        }

        // A new instance is made on every trigger.
        Transform particleSystemTransform = (Instantiate(effectEvent.ParticleSystem) as GameObject).transform;
        if (effectEvent.ParticleParent != null)
        {
            particleSystemTransform.parent = effectEvent.ParticleParent;
        }
        else
        {
            particleSystemTransform.parent = this.transform;
        }

        // Zero position and unit scale put the effect at its parent's origin.
        particleSystemTransform.localPosition = Vector3.zero;
        particleSystemTransform.localScale = Vector3.one;

        ParticleSystem particleSystem = particleSystemTransform.GetComponent<ParticleSystem>();
        // Play is called only for non-looping systems.
        if (!particleSystem.loop)
        {
            particleSystem.Play();
        }
    }
}
