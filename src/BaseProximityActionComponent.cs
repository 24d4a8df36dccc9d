/*
 * Base behaviour for props that warn the player as the plane nears them and that shake when hit.
 * Init keeps the component only on objects in the Environment_Props layer and caches the player's
 * motion handler. After that, Update checks range and decays any shake each frame. Subclasses set
 * the sound, flash-light prefab name and range after calling base.Init, and they extend
 * NotifyProximity. A notification starts once per approach and lasts at least one second. It ends
 * by stopping the sound and destroying the spawned prefab.
 */
using UnityEngine;

public class BaseProximityActionComponent : BaseFXComponent 
{
    protected string	enterRangeSound;
	protected string	enterRangePrefabName;
	protected float		enterRangeDistance;
    protected bool      doLogs;
    private bool        bumpAudioFired;

	/// <summary>
	/// -1 marks no active notification; otherwise this holds the real time at which the
	/// notification started.
	/// </summary>
	float 				enterRangeTimeStamp = -1;
	float				enterRangeMinNotificationDuration = 1.0f;
	Vector3				shakePower = new Vector3(1, 1, 2);
	float				shakeDuration = 1.0f;
	
	AudioClipData audioClip;

	AirplaneMotionHandler		motionHandler;
	Collider					myCollider;
	bool						isInitialized = false;
	float currentShakeLerpT;
	int							propsMask;
	GameObject					notificationInstance;

public override void Init(SpawnpointLocation.Type type, object customParam)
	{
		int _PrefabsLayer = LayerMask.NameToLayer("Environment_Props");
		// This is a single-bit mask for the raycast; for example, layer index 9 would give 512.
		propsMask = 1 << _PrefabsLayer;
		// Objects outside the props layer lose this component at once, so isInitialized stays
		// false and Update does nothing.
		if (gameObject.layer != _PrefabsLayer)
		{
			Destroy(this);
			return;
		}
		PlayerController controller = GameplayAccesPoint.Instance.playerController;
		myCollider = gameObject.GetComponentInChildren<Collider>();
		motionHandler = controller.motionHandler;
		if (myCollider != null)
		{
			BubbleCollisionEvents events = myCollider.gameObject.AddComponent<BubbleCollisionEvents>();
			events.levels = 1;
		}

		isInitialized = true;
	}

	public override void Reset()
	{
		currentShakeLerpT = 0;
        bumpAudioFired = false;
	}

	void Update()
	{
		if (!isInitialized)
			return;

		if (motionHandler == null)
			return;

		UpdateProximity();
		UpdateCollisionShake();
	}

	void UpdateProximity()
	{
		bool _Notify = false;
		// For one second after a start, the notification is held whatever the range, so it cannot
		// end on the next frame.
		if (enterRangeTimeStamp != -1.0f
			&& Time.realtimeSinceStartup - enterRangeTimeStamp < enterRangeMinNotificationDuration)
		{
			_Notify = true;
		}
		// Range uses only the z gap to the plane's move target. With enterRangeDistance 8, a prop
		// at z 108 and a target at z 101 give a gap of 7 and pass.
		float _Dist = Mathf.Abs(gameObject.transform.position.z - motionHandler.airplaneMoveToTarget.z);
		RaycastHit _HitInfo;
		// The forward ray from the move target must also hit this prop's own collider first within
		// range, so another prop in front blocks the notification.
		if (!_Notify
			&& _Dist < enterRangeDistance
			&& Physics.Raycast(motionHandler.airplaneMoveToTarget, Vector3.forward, out _HitInfo, enterRangeDistance, propsMask)
			&& _HitInfo.collider == myCollider)
		{
			_Notify = true;
		}
		if (_Notify)
		{
			// NotifyProximity runs only while no notification instance exists and no notification
			// has started, so a start is not repeated every frame.
			if (notificationInstance == null && enterRangeTimeStamp == -1.0f)
			{
				NotifyProximity();
			}
		}
		else
		{
			// Once the prop is out of range after the one-second hold, the notification ends. The
			// check keeps the cleanup from repeating every frame.
			if (notificationInstance != null || enterRangeTimeStamp != -1.0f)
			{
				NotifyEndOfProximity();
			}
		}
	}

	public virtual void NotifyProximity()
	{
		if (doLogs)
		{
			Jets.Log("Base notify proximity");
		}
		// The timestamp is set before the prefab load, so a missing prefab still counts as a
		// started notification and is not retried each frame.
		enterRangeTimeStamp = Time.realtimeSinceStartup;
		if (!string.IsNullOrEmpty(enterRangeSound))
		{
			audioClip = AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, enterRangeSound, 0.5f);
		}
		// Prefabs load from Resources under VehicleFlashLights, by the name the subclass set in
		// Init.
		GameObject _Prefabs = Resources.Load("VehicleFlashLights/" + enterRangePrefabName) as GameObject;
		if (_Prefabs == null)
		{
            if (doLogs)
			    Jets.LogWarning("No prefab for animation with name " + enterRangePrefabName);
			return;
		}
		notificationInstance = (GameObject)Instantiate(_Prefabs);
		notificationInstance.transform.parent = transform;
		notificationInstance.transform.localPosition = Vector3.zero;
		notificationInstance.transform.localRotation = Quaternion.identity;
		Animation[] anims = notificationInstance.GetComponentsInChildren<Animation>();
		foreach (Animation animation in anims)
		{
			// Every clip is set to loop at the current global game speed before it plays.
			foreach (AnimationState state in animation)
			{
				state.wrapMode = WrapMode.Loop;
				state.speed = GameSpeedController.globalGameSpeed;
				animation.Play(state.name);
			}
		}
	}

	public virtual void NotifyEndOfProximity()
	{
		enterRangeTimeStamp = -1.0f;
		if (doLogs)
		{
			Jets.Log("Base notify end of proximity");
		}
		if (audioClip != null)
		{
			audioClip.Stop();
		}
		if (notificationInstance != null)
		{
			Destroy(notificationInstance);
			notificationInstance = null;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Any collision restarts the shake at full strength, but the CarBump sound plays only once
		// until Reset clears bumpAudioFired.
		currentShakeLerpT = 1.0f;
        if (!bumpAudioFired)
        {
            AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "CarBump", 1.25f);
            bumpAudioFired = true;
        }
	}

	void UpdateCollisionShake()
	{
		if (currentShakeLerpT <= 0.0f)
		{
			return;
		}
        if (doLogs)
		    Jets.Log("Update collision shake, lerp = " + currentShakeLerpT, gameObject);
		// Strength falls linearly to zero over shakeDuration seconds. At 0.5 the random offsets
		// reach plus or minus 0.5, 0.5 and 1 degree.
		currentShakeLerpT = Mathf.Clamp01(currentShakeLerpT - Time.deltaTime / shakeDuration);
		Vector3		_CurShakePower = shakePower * currentShakeLerpT;
		// Offsets are multiplied onto the current rotation and never undone, so the prop keeps
		// whatever angle the shake ends on.
		transform.rotation *= Quaternion.Euler(
			Random.Range(-_CurShakePower.x, _CurShakePower.x),
			Random.Range(-_CurShakePower.y, _CurShakePower.y),
			Random.Range(-_CurShakePower.z, _CurShakePower.z)
			);
	}
}
