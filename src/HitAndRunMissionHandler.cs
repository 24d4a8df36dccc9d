/*
 * Runs a state machine for one mission actor that flies ahead of the player's airplane to a target
 * spot, waits there to be hit, then flies off and lands on the next spot. UpdateMissionGameplay
 * picks a handler from actorState each frame. Each handler does its setup on the first frame after
 * SetActorState resets actorStateStartTimestamp to -1, then moves on when the elapsed game time
 * passes actorStateDuration. A trigger on the actor's collider turns idle into a positive or
 * negative hit, and idle becomes a miss once the airplane gets more than 8 units past the actor in
 * z. Subclasses supply the path nodes, the escape spline and how the actor follows a spline;
 * targets are the HitAndRunTarget objects found ahead in z.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class HitAndRunMissionHandler : BaseMissionHandler
{
	/// <summary>
	/// Every value but undefined has a handler in UpdateMissionGameplay, and hitNegative shares the
	/// miss handler. undefined is the default, so nothing runs until InitializeGameplayStart sets
	/// startup.
	/// </summary>
	public enum ActorState
	{
		undefined = 0,
		startup = 1,
		idle = 2,
		hitPositive = 3,
		hitNegative = 4,
		miss = 5,
		moveToTarget = 6,
		moveOutScreen = 7,
		spawnAtTarget = 8
	}

	protected string loadPath_ActorPrefab;

	protected string loadPath_HitParticles;

	protected string loadPath_TrailParticles;

	protected Spline.InterpolationMode splineMode = Spline.InterpolationMode.BSpline;

	/// <summary>
	/// Seconds taken off the travel time in RecalculatePathSpline, so the actor reaches the target
	/// before the airplane covers the same z distance.
	/// </summary>
	protected float moveToTargetHeadstart = 1f;

	protected float moveToTargetCatchup = 1.25f;

	/// <summary>
	/// The airplane must come closer than this to the chosen target before spawnAtTarget starts its
	/// fly-down.
	/// </summary>
	protected float actorSpawnRadius = 40f;

	/// <summary>
	/// Seconds over which a state blends the actor's rotation into place, and in idle its position
	/// as well.
	/// </summary>
	protected float stateRotationLerpDuration = 0.5f;

	protected float stateHit_ZOffset = 6f;

	protected float stateHit_AnimSpeed = 1.25f;

	protected float stateMiss_Duration = 1.5f;

	protected float stateMoveOutOfScreen_Duration = 1.5f;

	protected Vector3 escapeOffset = new Vector3(0f, 30f, 15f);

	protected float stateMoveToTarget_AnimBlend = 0.5f;

	/// <summary>
	/// -1 marks a state's first frame: each handler runs its setup when it sees -1 and then stores
	/// the current game time here.
	/// </summary>
	protected float actorStateStartTimestamp = -1f;

	/// <summary>
	/// Seconds the current state lasts. It is set by the state's setup, or for moveToTarget by
	/// RecalculatePathSpline.
	/// </summary>
	protected float actorStateDuration = -1f;

	/// <summary>
	/// When true, a hit counts as positive only while the player's boost effect is busy.
	/// </summary>
	protected bool requiresEneryBoost;

	public int hitCombo;

	protected ActorState actorState;

	protected Vector3 actorStateStartPos;

	protected GameObject actor;

	protected ParticleSystem actorParticleTrail;

	protected Collider actorCollider;

	protected Animation actorAnimation;

	protected Spline moveToSpline;

	protected Spline escapeSpline;

	protected HitAndRunTarget moveToTarget;

	/// <summary>
	/// Both idle start values are written only when idle begins, so the moving states rotate from
	/// the rotation taken at the last idle start.
	/// </summary>
	private Vector3 stateIdle_StartPosition;

	private Quaternion stateIdle_StartRotation;

	private Quaternion stateMoveTo_StartRotation;

	/// <summary>
	/// Read once in InitializeGameplayStart: clearZRange is how far ahead in z a target must lie,
	/// and blobZRange is the z band around the nearest target from which one is picked at random.
	/// </summary>
	private float clearZRange;

	private float blobZRange;

	/// <summary>
	/// Cached so that ShowHideMarker calls the HUD only when visibility changes.
	/// </summary>
	private bool markerVisible;

	public HitAndRunMissionHandler()
	{
		missionType = MissionType.hitAndRun_Pigeon;
	}

	/// <summary>
	/// The trail particles are parented under the actor, so destroying it removes them too.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		if (actor != null)
		{
			Object.Destroy(actor);
		}
		actor = null;
		actorCollider = null;
		actorAnimation = null;
	}

	protected override void InitializeGameplayStart()
	{
		if (!string.IsNullOrEmpty(loadPath_ActorPrefab))
		{
			actor = (GameObject)Object.Instantiate(Resources.Load(loadPath_ActorPrefab));
		}
		// A missing path or failed load leaves the actor null and the mission inactive, so startup
		// is never entered.
		if (actor == null)
		{
			Jets.Log("Asset could not be loaded, aborting mission! Code red!\n" + loadPath_ActorPrefab);
			isActive = false;
		}
		else
		{
			actorAnimation = actor.GetComponentInChildren<Animation>();
			actorCollider = actor.GetComponentInChildren<Collider>();
			if (actorCollider != null)
			{
				// Trigger entries go to OnTriggerActor, but the collider stays disabled until idle
				// enables it.
				ColliderEventHook.AttachTriggerEnterListener(actorCollider.gameObject, OnTriggerActor);
			}
			actorParticleTrail = AttachActorTrailParticles(actor);
		}
		HideRockets();
		clearZRange = GlobalGameplaySettings.Values.Missions.HitAndRun.MinimalDistanceForNextTarget;
		blobZRange = GlobalGameplaySettings.Values.Missions.HitAndRun.ClosestMoveToTargetBlobSize;
		if (isActive)
		{
			SetActorState(ActorState.startup);
		}
	}

	/// <summary>
	/// Returns the control points from the actor to the target; RecalculatePathSpline derives the
	/// state's duration from the z of the spline's end points.
	/// </summary>
	protected abstract Vector3[] CreateMoveToTargetNodes(Transform target);

	/// <summary>
	/// Builds escapeSpline. isCatchup is true for miss and hitNegative and false for moveOutScreen;
	/// isFlyDown is true only from spawnAtTarget.
	/// </summary>
	protected abstract void RecalculateEscapeSpline(bool isCatchup, bool isFlyDown);

	protected override void UpdateMissionGameplay(float globalGameTime, float deltaGameTime)
	{
		switch (actorState)
		{
		case ActorState.startup:
			HandleActorState_Startup(globalGameTime, deltaGameTime);
			break;
		case ActorState.idle:
			HandleActorState_Idle(globalGameTime, deltaGameTime);
			break;
		case ActorState.hitPositive:
			HandleActorState_HitPositive(globalGameTime, deltaGameTime);
			break;
		case ActorState.hitNegative:
		case ActorState.miss:
			HandleActorState_Miss(globalGameTime, deltaGameTime);
			break;
		case ActorState.moveToTarget:
			HandleActorState_MoveToTarget(globalGameTime, deltaGameTime);
			break;
		case ActorState.moveOutScreen:
			HandleActorState_MoveOutScreen(globalGameTime, deltaGameTime);
			break;
		case ActorState.spawnAtTarget:
			HandleActorState_FlyDownToTarget(globalGameTime, deltaGameTime);
			break;
		}
	}

	/// <summary>
	/// Only acts in idle. The collider is switched off at once and the state leaves idle, so later
	/// triggers do nothing until the next idle.
	/// </summary>
	private void OnTriggerActor(Collider collider)
	{
		if (actorState == ActorState.idle && playerController != null)
		{
			SetActorColliderState(false);
			if (!requiresEneryBoost || playerController.fxHandler.CheckBoostFXBusy())
			{
				SetActorState(ActorState.hitPositive);
			}
			else
			{
				SetActorState(ActorState.hitNegative);
			}
		}
	}

	private void HandleActorState_Startup(float globalGameTime, float deltaGameTime)
	{
		// Waits frame by frame until an airplane exists.
		if (!(playerAirplane == null))
		{
			actorStateStartPos = playerAirplane.position;
			SetActorColliderState(false);
			SetActorState(ActorState.moveToTarget);
		}
	}

	private void HandleActorState_Idle(float globalGameTime, float deltaGameTime)
	{
		if (actorStateStartTimestamp == -1f)
		{
			actorStateStartTimestamp = globalGameTime;
			actorStateDuration = -1f;
			SetActorColliderState(true);
			// A raycast of 1 unit down from the target against Environment_Chunks picks the
			// standing idle clip if it hits ground, or the hover clip if not.
			int mask = 1 << LayerMask.NameToLayer("Environment_Chunks");
			if (moveToTarget != null)
			{
				RaycastHit hitInfo;
				if (Physics.Raycast(moveToTarget.transform.position, -moveToTarget.transform.up, out hitInfo, 1f, mask))
				{
					AnimationHelper.SetWrapModeByPartialName(actorAnimation, "_Idle", WrapMode.Loop);
					AnimationHelper.CrossfadeAnimationByPartialName(actorAnimation, "_Idle", GameSpeedController.globalGameSpeed, 0.3f, PlayMode.StopAll);
				}
				else
				{
					AnimationHelper.SetWrapModeByPartialName(actorAnimation, "_Hover", WrapMode.Loop);
					AnimationHelper.CrossfadeAnimationByPartialName(actorAnimation, "_Hover", GameSpeedController.globalGameSpeed, 0.3f, PlayMode.StopAll);
				}
			}
			SetActorTrailParticles(false);
			if (actor != null)
			{
				stateIdle_StartPosition = actor.transform.position;
				stateIdle_StartRotation = actor.transform.rotation;
			}
			ShowHideMarker(true);
			return;
		}
		// For the first stateRotationLerpDuration seconds the actor slides and turns onto the
		// target's transform; at 0.25 s of 0.5 it is halfway.
		float num = globalGameTime - actorStateStartTimestamp;
		if (num <= stateRotationLerpDuration && actor != null && moveToTarget != null)
		{
			float t = num / stateRotationLerpDuration;
			actor.transform.position = Vector3.Lerp(stateIdle_StartPosition, moveToTarget.transform.position, t);
			actor.transform.rotation = Quaternion.Lerp(stateIdle_StartRotation, moveToTarget.transform.rotation, t);
		}
		// Only z is compared: the marker hides within 4 units of the airplane along the track.
		float num2 = Vector3.Distance(new Vector3(0f, 0f, actor.transform.position.z), new Vector3(0f, 0f, playerAirplane.transform.position.z));
		if (num2 <= 4f)
		{
			ShowHideMarker(false);
		}
		else
		{
			ShowHideMarker(true);
		}
		// For example, with the actor at z 100, the state becomes miss once the airplane passes z
		// 108.
		if (playerAirplane != null && actor != null && actor.transform.position.z + 8f < playerAirplane.position.z)
		{
			SetActorState(ActorState.miss);
		}
	}

	private void HandleActorState_HitPositive(float globalGameTime, float deltaGameTime)
	{
		if (actorStateStartTimestamp == -1f)
		{
			actorStateStartTimestamp = globalGameTime;
			if (playerAirplane != null)
			{
				actorStateStartPos = playerAirplane.position;
			}
			if (cameraController != null)
			{
				cameraController.ApplyCameraShake(0.5f);
			}
			if (actorAnimation != null)
			{
				AnimationHelper.SetWrapModeByPartialName(actorAnimation, "_Hit", WrapMode.Once);
				AnimationHelper.PlayAnimationByPartialName(actorAnimation, "_Hit", GameSpeedController.globalGameSpeed * stateHit_AnimSpeed, PlayMode.StopAll);
				// The state lasts the _Hit clip's length, or 3 s if none is found, minus the 0.5 s
				// blend. Without an Animation it lasts 1 s.
				actorStateDuration = AnimationHelper.GetDurationByPartialName(actorAnimation, "_Hit");
				if (actorStateDuration == -1f)
				{
					actorStateDuration = 3f;
				}
				actorStateDuration -= stateMoveToTarget_AnimBlend;
			}
			else
			{
				actorStateDuration = 1f;
			}
			AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "BounceHitPigeon");
			AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "PigeonVoiceHit");
			gameSessionDataController.missionScoreHandler.SetMissionScore(1, false);
			RequestUIScoreFX(actor.transform.position);
			AudioManager.Instance.PlayScoreIncreasedAudio();
			if (incentivesHandler != null)
			{
				incentivesHandler.AddComboScore(1, false);
				incentivesHandler.ShowMissionPopup(descriptor.hudIcon, true);
			}
			if (actor != null)
			{
				SpawnHitParticles(actor.transform.position);
			}
			return;
		}
		// While running, the actor is pushed ahead in z from the airplane's position at the hit by
		// the eased fraction times stateHit_ZOffset, with x and y held.
		float num = globalGameTime - actorStateStartTimestamp;
		if (num >= actorStateDuration)
		{
			// The start z is clamped to be no lower than the airplane's, and the nearest target
			// ahead is chosen before flying off.
			actorStateStartPos = GetNiceActorStartPos();
			moveToTarget = GetClosestAvailableTargetPos(actorStateStartPos);
			SetActorState(ActorState.moveOutScreen);
			return;
		}
		float num2 = MathHelper.EaseOutQ(num / actorStateDuration, 0f, 1f, 1f);
		if (actor != null)
		{
			actor.transform.position = new Vector3(actorStateStartPos.x, actorStateStartPos.y, actorStateStartPos.z + num2 * stateHit_ZOffset);
		}
	}

	private void HandleActorState_MoveToTarget(float globalGameTime, float deltaGameTime)
	{
		if (actorStateStartTimestamp == -1f)
		{
			actorStateStartTimestamp = globalGameTime;
			actorStateStartPos = GetNiceActorStartPos();
			// Picks the target and sets actorStateDuration, so it must run before any elapsed-time
			// check uses that duration.
			RecalculatePathSpline();
			AnimationHelper.SetWrapModeByPartialName(actorAnimation, "_FlyTulip", WrapMode.Loop);
			AnimationHelper.CrossfadeAnimationByPartialName(actorAnimation, "_FlyTulip", 1f, stateMoveToTarget_AnimBlend, PlayMode.StopAll);
			SetActorTrailParticles(true);
			AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "PigeonFlying");
			return;
		}
		float num = globalGameTime - actorStateStartTimestamp;
		if (num >= actorStateDuration)
		{
			SetActorState(ActorState.idle);
			return;
		}
		// For example, 2 s into a 4 s path gives progress 0.5 along moveToSpline.
		float globalPProgress = num / actorStateDuration;
		MoveActorOverPath(moveToSpline, globalPProgress);
		RotateActor(stateIdle_StartRotation, Quaternion.identity, num);
	}

	private void HandleActorState_Miss(float globalGameTime, float deltaGameTime)
	{
		// This runs on every frame of miss and hitNegative, not only the first.
		if (incentivesHandler != null)
		{
			incentivesHandler.ResetComboScore();
		}
		HandleSharedState_FlyBy(true, globalGameTime, stateMiss_Duration);
	}

	private void HandleActorState_MoveOutScreen(float globalGameTime, float deltaGameTime)
	{
		HandleSharedState_FlyBy(false, globalGameTime, stateMoveOutOfScreen_Duration);
	}

	/// <summary>
	/// Shared by miss, which uses catchup and _FlyTulip, and by moveOutScreen, which uses _FlyAway.
	/// </summary>
	private void HandleSharedState_FlyBy(bool isCatchup, float globalGameTime, float stateDuration)
	{
		if (actorStateStartTimestamp == -1f)
		{
			actorStateStartTimestamp = globalGameTime;
			actorStateDuration = stateDuration;
			RecalculateEscapeSpline(isCatchup, false);
			string text = ((!isCatchup) ? "_FlyAway" : "_FlyTulip");
			AnimationHelper.SetWrapModeByPartialName(actorAnimation, text, WrapMode.Loop);
			AnimationHelper.CrossfadeAnimationByPartialName(actorAnimation, text, 1f, stateMoveToTarget_AnimBlend, PlayMode.StopAll);
			ShowHideMarker(false);
			SetActorTrailParticles(true);
			AudioManager.Instance.Play(AudioChannelIDX.GameSceneMusic, "PigeonFlying");
			return;
		}
		float num = globalGameTime - actorStateStartTimestamp;
		if (num >= actorStateDuration)
		{
			// If no target lies ahead, the timestamp is not reset, so this check repeats every
			// frame until one appears.
			moveToTarget = GetClosestAvailableTargetPos(playerAirplane.transform.position);
			if (!(moveToTarget == null))
			{
				SetActorState(ActorState.spawnAtTarget);
			}
		}
		else
		{
			float progress = num / actorStateDuration;
			MoveActorOverPath(escapeSpline, progress);
			RotateActor(stateIdle_StartRotation, Quaternion.identity, num);
		}
	}

	private void HandleActorState_FlyDownToTarget(float globalGameTime, float deltaGameTime)
	{
		// Each frame a target more than 100 units from the airplane is swapped for the closest one
		// ahead, if there is one.
		float num = Vector3.Distance(playerAirplane.transform.position, moveToTarget.transform.position);
		if (num > 100f)
		{
			HitAndRunTarget closerTarget = GetClosestAvailableTargetPos(playerAirplane.transform.position);
			if (closerTarget != null)
			{
				moveToTarget = closerTarget;
			}
		}
		// Returns before setup while the target is still outside actorSpawnRadius (40), so the
		// timestamp stays -1 and waiting costs nothing.
		if (!(num < actorSpawnRadius))
		{
			return;
		}
		if (actorStateStartTimestamp == -1f)
		{
			actorStateStartTimestamp = globalGameTime;
			actorStateDuration = stateMoveOutOfScreen_Duration;
			RecalculateEscapeSpline(isCatchup: false, isFlyDown: true);
			AnimationHelper.SetWrapModeByPartialName(actorAnimation, "_FlyTulip", WrapMode.Loop);
			AnimationHelper.CrossfadeAnimationByPartialName(actorAnimation, "_FlyTulip", 1f, stateMoveToTarget_AnimBlend, PlayMode.StopAll);
			ShowHideMarker(false);
			SetActorTrailParticles(true);
			AudioManager.Instance.Play(AudioChannelIDX.GameSceneMusic, "PigeonFlying");
			return;
		}
		float num2 = globalGameTime - actorStateStartTimestamp;
		if (num2 >= actorStateDuration)
		{
			SetActorState(ActorState.idle);
			return;
		}
		float progress = num2 / actorStateDuration;
		MoveActorOverPath(escapeSpline, progress);
		RotateActor(stateIdle_StartRotation, Quaternion.identity, num2);
	}

	private void RotateActor(Quaternion start, Quaternion target, float timeDiff)
	{
		// Only touches rotation during the first stateRotationLerpDuration seconds of a state.
		if (timeDiff <= stateRotationLerpDuration && actor != null)
		{
			float t = timeDiff / stateRotationLerpDuration;
			actor.transform.rotation = Quaternion.Lerp(start, target, t);
		}
	}

	/// <summary>
	/// Places the actor at lerpT, from 0 to 1, along the given spline.
	/// </summary>
	protected abstract Vector3 MoveActorOverPath(Spline spline, float lerpT);

	/// <summary>
	/// Resetting the timestamp is what triggers the new state's setup on its next update.
	/// </summary>
	private void SetActorState(ActorState state)
	{
		actorState = state;
		actorStateStartTimestamp = -1f;
	}

	private void SetActorColliderState(bool state)
	{
		if (actorCollider != null)
		{
			actorCollider.enabled = state;
		}
	}

	/// <summary>
	/// For example, with the actor at z 90 and the airplane at z 100, the result has z 100.
	/// </summary>
	private Vector3 GetNiceActorStartPos()
	{
		Vector3 position = actor.transform.position;
		position.z = Mathf.Max(position.z, playerAirplane.position.z);
		return position;
	}

	private void ShowHideMarker(bool show)
	{
		if (markerVisible == show)
		{
			return;
		}
		if (guiState != null && guiState.hud != null)
		{
			if (!show)
			{
				guiState.hud.missionRelatedUIHandler.RemoveMarker(actor);
			}
			else
			{
				guiState.hud.missionRelatedUIHandler.RequestMarker(actor, new Vector2(0f, 1.25f), missionType);
			}
		}
		// The flag is updated even when no HUD exists.
		markerVisible = show;
	}

	/// <summary>
	/// The old spline object is destroyed first. isCustomTarget keeps the current moveToTarget
	/// instead of searching from actorStateStartPos.
	/// </summary>
	private void RecalculatePathSpline(bool isCustomTarget = false)
	{
		if (moveToSpline != null)
		{
			Object.Destroy(moveToSpline.gameObject);
		}
		if (!isCustomTarget)
		{
			moveToTarget = GetClosestAvailableTargetPos(actorStateStartPos);
		}
		if (!(moveToTarget == null))
		{
			moveToSpline = SplineHelper.CreateSpline(CreateMoveToTargetNodes(moveToTarget.transform), splineMode, null);
			Vector3 positionOnSpline = moveToSpline.GetPositionOnSpline(0f);
			Vector3 positionOnSpline2 = moveToSpline.GetPositionOnSpline(1f);
			// Duration is the z span divided by forward velocity, minus the headstart. A span of
			// 100 at velocity 50 gives 2 − 1 = 1 s; a span of 60 gives 0.2, which is raised to 1 s
			// with a warning.
			actorStateDuration = Mathf.Abs(positionOnSpline2.z - positionOnSpline.z) / GlobalGameplaySettings.Values.AirplaneMovement.forwardVelocity - moveToTargetHeadstart;
			if (actorStateDuration < 1f)
			{
				Jets.LogWarning("UpdateMoveToPath Error: Next position is just to close! " + actorStateDuration, moveToTarget);
				actorStateDuration = 1f;
			}
		}
	}

	/// <summary>
	/// Searches every HitAndRunTarget in the scene on each call. Returns null when no active target
	/// of this mission type lies more than clearZRange ahead of startPos in z.
	/// </summary>
	public HitAndRunTarget GetClosestAvailableTargetPos(Vector3 startPos)
	{
		HitAndRunTarget[] array = Object.FindObjectsOfType<HitAndRunTarget>();
		float num = float.MaxValue;
		HitAndRunTarget hitAndRunTarget = null;
		int num2 = array.Length;
		while (--num2 > -1)
		{
			if (array[num2].type != missionType || !array[num2].gameObject.activeInHierarchy)
			{
				continue;
			}
			Vector3 position = array[num2].transform.position;
			// Only targets strictly ahead count. With startPos z 0 and clearZRange 20, targets at
			// z 10, 25 and 40 give 25.
			if (position.z > startPos.z)
			{
				float num3 = Mathf.Abs(position.z - startPos.z);
				if (num3 < num && num3 > clearZRange)
				{
					hitAndRunTarget = array[num2];
					num = num3;
				}
			}
		}
		// Gathers targets of this type whose z is within blobZRange of the nearest, then picks one
		// of them using a random value from 0 to 1.
		if (blobZRange > 0f && hitAndRunTarget != null)
		{
			Vector3 position2 = hitAndRunTarget.transform.position;
			List<HitAndRunTarget> list = new List<HitAndRunTarget>();
			num2 = array.Length;
			while (--num2 > -1)
			{
				if (array[num2].type == missionType && Mathf.Abs(array[num2].transform.position.z - position2.z) <= blobZRange)
				{
					list.Add(array[num2]);
				}
			}
			hitAndRunTarget = CollectionExtention.GetElementByRange(list, Random.Range(0f, 1f));
		}
		return hitAndRunTarget;
	}

	private void SetActorTrailParticles(bool state)
	{
		if (actorParticleTrail != null)
		{
			actorParticleTrail.enableEmission = state;
		}
	}

	/// <summary>
	/// The trail is instantiated at the actor's local origin with emission off; the moving states
	/// turn emission on.
	/// </summary>
	private ParticleSystem AttachActorTrailParticles(GameObject actor)
	{
		if (string.IsNullOrEmpty(loadPath_TrailParticles))
		{
			return null;
		}
		GameObject gameObject = (GameObject)Resources.Load(loadPath_TrailParticles);
		if (gameObject == null || actor == null)
		{
			return null;
		}
		GameObject gameObject2 = (GameObject)Object.Instantiate(gameObject);
		gameObject2.transform.parent = actor.transform;
		gameObject2.transform.localPosition = Vector3.zero;
		gameObject2.transform.localRotation = Quaternion.identity;
		ParticleSystem componentInChildren = gameObject2.GetComponentInChildren<ParticleSystem>();
		if (componentInChildren != null)
		{
			componentInChildren.enableEmission = false;
		}
		return componentInChildren;
	}

	private void SpawnHitParticles(Vector3 pos)
	{
		if (!string.IsNullOrEmpty(loadPath_HitParticles))
		{
			GameObject gameObject = (GameObject)Resources.Load(loadPath_HitParticles);
			if (!(gameObject == null))
			{
				GameObject gameObject2 = (GameObject)Object.Instantiate(gameObject);
				gameObject2.AddComponent<DestroyOnOutOfParticles>();
				// The effect spawns 3 units ahead of the actor in z and is given
				// DestroyOnOutOfParticles.
				gameObject2.transform.position = pos + new Vector3(0f, 0f, 3f);
			}
		}
	}
}
