/*
 * Runs a mission that keeps handing the player one random objective at a time (pick up a special
 * item, break an object, fly through a trigger, bounce off a moving prop, trigger a force
 * spawnpoint, or a barrel-roll fallback) within a distance-based time limit. SetNextObjective
 * chooses a type whose targets exist ahead of the plane, stores those targets, records the plane's
 * z as the timer origin and starts the icon animation. Each frame UpdateMissionGameplay draws the
 * shrinking time bar, requests HUD markers for targets near the plane and drops targets left
 * behind. NotifyMissionEvent scores events that match the current objective, which advances to the
 * next objective.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AllInOneMissionHandler : BaseMissionHandler
{
	/// <summary>
	/// Count of completed objectives, pushed to the base class through SetScore.
	/// </summary>
	private int score;

	private WorldEventType currentObjectiveType;

	private PickupClassification currentObjectivePickupClass;

	/// <summary>
	/// Plane z where the current timer started; the time bar runs out objectiveChangeDistance units
	/// past it.
	/// </summary>
	private float lastKnowObjectiveChangedPosZ;

	private GameObject uiOverlay;

	private Image uiTopBarIcon;

	private Image uiAnimIcon;

	private Animation uiAnimation;

	private RectTransform uiTimeBar;

	private RectTransform uiTimeBox;

	/// <summary>
	/// Set while a warning punch tween runs so UpdateMissionGameplay does not start another each
	/// frame; the tween's OnComplete clears it.
	/// </summary>
	private bool outOfTimeWarningActive;

	/// <summary>
	/// Targets must lie less than this many degrees off world forward, seen from the plane.
	/// </summary>
	private float maxObjectiveAngle = 45f;

	/// <summary>
	/// Candidate targets must lie strictly between plane z + minObjectiveTypeZ and plane z +
	/// maxObjectiveTypeZ.
	/// </summary>
	private float minObjectiveTypeZ = 10f;

	private float maxObjectiveTypeZ = 60f;

	private float showObjectiveMarkerDistance = 15f;

	private float objectiveChangeDistance = 110f;

	private float warningPercentage = 0.2f;

	/// <summary>
	/// Pickups that count for the pickup objective; SetSpecialOverrides also hands them to the
	/// spawn builder.
	/// </summary>
	private PickupClassification[] possibleSpecialPickups = new PickupClassification[]
	{
		PickupClassification.allInOne_Key,
		PickupClassification.allInOne_Tullips,
		PickupClassification.allInOne_WoodenShoe
	};

	/// <summary>
	/// Draw pool for random objective choice; flyThrough and forceTriggered each fill three of the
	/// nine slots.
	/// </summary>
	private WorldEventType[] specialObjectiveTypes = new WorldEventType[]
	{
		WorldEventType.playerPickup,
		WorldEventType.breakObject,
		WorldEventType.flyThrough,
		WorldEventType.flyThrough,
		WorldEventType.flyThrough,
		WorldEventType.playerBounced,
		WorldEventType.forceTriggered,
		WorldEventType.forceTriggered,
		WorldEventType.forceTriggered
	};

	/// <summary>
	/// Used only when no random draw finds a type with targets ahead; needs no target objects.
	/// </summary>
	private WorldEventType[] fallbackObjectives = new WorldEventType[]
	{
		WorldEventType.playerBarrelRoll
	};

	/// <summary>
	/// Vertical marker offset per objective type; GetMarkerHeight returns 1 for types not listed,
	/// such as playerBarrelRoll.
	/// </summary>
	private Dictionary<WorldEventType, float> markerOffsetTable = new Dictionary<WorldEventType, float>
	{
		{
			WorldEventType.playerPickup,
			1f
		},
		{
			WorldEventType.breakObject,
			1.5f
		},
		{
			WorldEventType.flyThrough,
			0f
		},
		{
			WorldEventType.playerBounced,
			3f
		},
		{
			WorldEventType.forceTriggered,
			1.5f
		}
	};

	private List<GameObject> currentTargets = new List<GameObject>();

	/// <summary>
	/// Subset of currentTargets whose HUD marker has already been requested, so each target is
	/// requested once.
	/// </summary>
	private List<GameObject> requestedMarkers = new List<GameObject>();

	public AllInOneMissionHandler()
	{
		this.missionType = MissionType.allInOne;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void Initialize(MissionController parent, bool playIntro)
	{
		// Set before base.Initialize so the base class can use it for the intro.
		this.missionIntroSound = "MissionIntroAllInOne";
		base.Initialize(parent, playIntro);
		if (this.guiState != null && this.guiState.hud != null)
		{
			// The overlay is built only when a HUD exists; otherwise every ui* field stays null
			// and the UI paths below skip themselves.
			GameObject gameObject = Resources.Load<GameObject>("Missions/AllInOne/r_AllInOneOverlay");
			if (gameObject != null)
			{
				this.uiOverlay = UnityEngine.Object.Instantiate<GameObject>(gameObject);
				RectTransform component = this.uiOverlay.GetComponent<RectTransform>();
				if (component != null)
				{
					// worldPositionStays false keeps the prefab's own layout relative to the HUD.
					component.SetParent(this.guiState.hud.transform, false);
				}
				this.uiTopBarIcon = UGuiHelper.GetComponentInChild<Image>(this.uiOverlay, "r_TopBarIcon");
				this.uiAnimIcon = UGuiHelper.GetComponentInChild<Image>(this.uiOverlay, "r_AnimIcon");
				this.uiTimeBox = UGuiHelper.GetComponentInChild<RectTransform>(this.uiOverlay, "r_TimeBox");
				this.uiTimeBar = UGuiHelper.GetComponentInChild<RectTransform>(this.uiOverlay, "r_Timer");
				this.uiAnimation = this.uiOverlay.GetComponentInChildren<Animation>();
			}
			else
			{
				Jets.LogError("Initialize fail! resource null!");
			}
		}
		else
		{
			Jets.LogError("Initialize fail! guiState null!");
		}
	}

	protected override void InitializeGameplayStart()
	{
		// First objective: no combo reset, and it also sets the timer origin.
		this.SetNextObjective(false);
		this.SetSpecialOverrides();
	}

	protected override void UpdateMissionGameplay(float globalGameTime, float deltaGameTime)
	{
		this.UpdateTargetObjectClipping();
		Vector3 airplanePos = this.GetAirplanePos();
		if (this.lastKnowObjectiveChangedPosZ + this.objectiveChangeDistance < airplanePos.z)
		{
			this.SetNextObjective(true);
		}
		float num = 1f - Mathf.Clamp01((airplanePos.z - this.lastKnowObjectiveChangedPosZ) / this.objectiveChangeDistance);
		if (!this.outOfTimeWarningActive && this.uiTimeBox != null && num < this.warningPercentage)
		{
			this.outOfTimeWarningActive = true;
			this.uiTimeBox.DOPunchScale(new Vector3(0.35f, 0.5f, 0f), 0.5f, 10, 1f).OnComplete(delegate
			{
				this.outOfTimeWarningActive = false;
			});
		}
		if (this.uiTimeBar != null)
		{
			this.uiTimeBar.localScale = new Vector3(num, 1f, 1f);
		}
	}

	private void SetSpecialOverrides()
	{
		if (this.worldSpawnController != null && this.worldSpawnController.buildHandler != null)
		{
			// Copies the three special pickups and appends missionTimer, giving the builder a
			// four-entry array.
			PickupClassification[] array = new PickupClassification[this.possibleSpecialPickups.Length + 1];
			Array.Copy(this.possibleSpecialPickups, array, this.possibleSpecialPickups.Length);
			array[array.Length - 1] = PickupClassification.missionTimer;
			this.worldSpawnController.buildHandler.SetGenericSpecialOverride(array);
		}
	}

	private WorldEventObjectType GetWorldEventObjectType(object customParam)
	{
		if (customParam != null && customParam is WorldEventObjectType)
		{
			// Unboxes through int, so customParam must hold a boxed WorldEventObjectType.
			return (WorldEventObjectType)((int)customParam);
		}
		return WorldEventObjectType.undefined;
	}

	public override void NotifyMissionEvent(WorldEventType type, object sender, object customParam = null)
	{
		base.NotifyMissionEvent(type, sender, customParam);
		switch (type)
		{
		// A target that was disabled (for example collected or destroyed) leaves the target list,
		// which can move on to a new objective.
		case WorldEventType.worldObjectDisabled:
			if (sender is GameObject)
			{
				GameObject gameObject = (GameObject)sender;
				if (this.currentTargets.Contains(gameObject))
				{
					this.RemoveTargetObject(gameObject);
				}
			}
			break;
		case WorldEventType.beforeHandleCollision:
			if (sender is AirplaneCollisionComponent)
			{
				// Outside the bounce objective the one-time invulnerability is forced off; during
				// it, hitting a prop with an actor type makes the plane invulnerable for that
				// collision so the bounce can score.
				if (this.currentObjectiveType != WorldEventType.playerBounced)
				{
					(sender as AirplaneCollisionComponent).invulnerableOnce = false;
				}
				else if (customParam is Collision)
				{
					ResourcePropInfo resourcePropInfo = (customParam as Collision).collider.GetComponentInParent<ResourcePropInfo>();
					if (resourcePropInfo != null && resourcePropInfo.actorType != ActorClassification.undefined)
					{
						(sender as AirplaneCollisionComponent).invulnerableOnce = true;
					}
				}
			}
			break;
		case WorldEventType.playerPickup:
			if (customParam != null && customParam is ResourcePickupInfo)
			{
				ResourcePickupInfo resourcePickupInfo = (ResourcePickupInfo)customParam;
				// A timer pickup restarts the countdown from the current plane z without changing
				// the objective.
				if (resourcePickupInfo.classification == PickupClassification.missionTimer)
				{
					this.lastKnowObjectiveChangedPosZ = this.GetAirplanePos().z;
					if (this.uiTimeBox != null)
					{
						this.uiTimeBox.DOPunchScale(new Vector3(0.35f, 0.5f, 0f), 0.5f, 10, 1f);
					}
				}
				else if (this.currentObjectiveType == WorldEventType.playerPickup && resourcePickupInfo.classification == this.currentObjectivePickupClass)
				{
					this.HandleScoreIncrease();
				}
			}
			break;
		case WorldEventType.playerBounced:
			if (this.currentObjectiveType == WorldEventType.playerBounced && sender is Collision)
			{
				Collision collision = (Collision)sender;
				if (collision.collider != null)
				{
					ResourcePropInfo componentInParent = collision.collider.gameObject.GetComponentInParent<ResourcePropInfo>();
					if (componentInParent != null && componentInParent.actorType != ActorClassification.undefined)
					{
						this.HandleScoreIncrease();
					}
				}
			}
			break;
		case WorldEventType.breakObject:
			if (this.currentObjectiveType == WorldEventType.breakObject)
			{
				this.HandleScoreIncrease();
				AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "HitBreakableCarbonBox", 1f, false, 0f, 1f);
			}
			break;
		default:
			// Covers flyThrough, forceTriggered and playerBarrelRoll, which need no extra checks.
			if (this.currentObjectiveType == type)
			{
				this.HandleScoreIncrease();
			}
			break;
		}
	}

	private void HandleScoreIncrease()
	{
		// Each completed objective adds one point and one combo step, then picks a new objective
		// without resetting the combo.
		this.score++;
		this.SetScore(this.score);
		this.SetNextObjective(false);
		AudioManager.Instance.PlayScoreIncreasedAudio();
		if (this.incentivesHandler != null)
		{
			this.incentivesHandler.AddComboScore(1, false);
			this.incentivesHandler.ShowMissionPopup(this.descriptor.hudIcon, true);
		}
	}

	/// <summary>
	/// resetCombo is true only when the objective ends by timeout or by losing all its targets, not
	/// when it is completed.
	/// </summary>
	private void SetNextObjective(bool resetCombo)
	{
		this.FindBestNextObjectiveType();
		// The coroutine runs on the parent MissionController because this handler is not a
		// MonoBehaviour.
		this.parent.StartCoroutine(this.UpdateUI());
		this.lastKnowObjectiveChangedPosZ = this.GetAirplanePos().z;
		if (resetCombo && this.incentivesHandler != null)
		{
			this.incentivesHandler.ResetComboScore();
		}
	}

	private void FindBestNextObjectiveType()
	{
		List<GameObject> list = new List<GameObject>();
		// A force-trigger objective takes priority whenever one exists and the previous objective
		// was of another type.
		if (this.currentObjectiveType != WorldEventType.forceTriggered && this.ValidateObjectiveType(WorldEventType.forceTriggered, list))
		{
			this.currentObjectiveType = WorldEventType.forceTriggered;
			this.SetTargetObjects(list);
		}
		else
		{
			WorldEventType worldEventType = this.currentObjectiveType;
			this.currentObjectiveType = WorldEventType.undefined;
			// Makes up to nine random draws, rejecting the previous type and any type without
			// targets ahead. forceTriggered can only pass here when the first branch already found
			// it invalid, so here it always fails.
			for (int i = 0; i < this.specialObjectiveTypes.Length; i++)
			{
				WorldEventType elementByRange = this.specialObjectiveTypes.GetElementByRange(UnityEngine.Random.Range(0f, 1f));
				if (elementByRange != worldEventType && this.ValidateObjectiveType(elementByRange, list))
				{
					this.currentObjectiveType = elementByRange;
					break;
				}
			}
			if (this.currentObjectiveType == WorldEventType.undefined)
			{
				this.currentObjectiveType = this.fallbackObjectives.GetElementByRange(UnityEngine.Random.Range(0f, 1f));
			}
			// For pickups only the nearest matching item is kept, and its classification becomes
			// the one that scores, so the icon and the scoring match that item.
			if (this.currentObjectiveType == WorldEventType.playerPickup && list.Count > 0)
			{
				Vector3 playerPos = this.GetAirplanePos();
				list.Sort((GameObject a, GameObject b) => Vector3.Distance(a.transform.position, playerPos).CompareTo(Vector3.Distance(b.transform.position, playerPos)));
				ResourcePickupInfo component = list[0].GetComponent<ResourcePickupInfo>();
				this.currentObjectivePickupClass = component.classification;
				list = new List<GameObject>
				{
					list[0]
				};
			}
			this.SetTargetObjects(list);
		}
	}

	/// <summary>
	/// With no HUD handler the previous targets stay in place unchanged.
	/// </summary>
	private void SetTargetObjects(List<GameObject> matchingObjects)
	{
		if (this.guiState == null || this.guiState.hud == null || this.guiState.hud.missionRelatedUIHandler == null)
		{
			return;
		}
		this.currentTargets.Clear();
		this.requestedMarkers.Clear();
		// currentTargets now references the caller's list; markers for the old targets are cleared
		// and are requested again by UpdateTargetObjectClipping.
		this.currentTargets = matchingObjects;
		this.guiState.hud.missionRelatedUIHandler.ClearMarkers();
	}

	private float GetMarkerHeight(WorldEventType type)
	{
		if (this.markerOffsetTable.ContainsKey(type))
		{
			return this.markerOffsetTable[type];
		}
		return 1f;
	}

	private void RemoveTargetObject(GameObject go)
	{
		if (this.guiState != null && this.guiState.hud != null && this.guiState.hud.missionRelatedUIHandler != null)
		{
			this.guiState.hud.missionRelatedUIHandler.RemoveMarker(go);
		}
		this.currentTargets.Remove(go);
		if (this.requestedMarkers.Contains(go))
		{
			this.requestedMarkers.Remove(go);
		}
		// Losing the last target ends the objective as a timeout would (combo reset); otherwise
		// the time box punches to show a target was lost.
		if (this.currentTargets.Count == 0)
		{
			this.SetNextObjective(true);
		}
		else if (this.uiTimeBox != null)
		{
			this.outOfTimeWarningActive = true;
			this.uiTimeBox.DOPunchScale(new Vector3(0.35f, 0.5f, 0f), 0.5f, 10, 1f).OnComplete(delegate
			{
				this.outOfTimeWarningActive = false;
			});
		}
	}

	private void UpdateTargetObjectClipping()
	{
		if (this.currentTargets == null || this.currentTargets.Count == 0)
		{
			return;
		}
		if (this.guiState == null || this.guiState.hud == null || this.guiState.hud.missionRelatedUIHandler == null)
		{
			return;
		}
		Vector3 airplanePos = this.GetAirplanePos();
		// Targets more than 6 units behind the plane are dropped; markers appear within
		// showObjectiveMarkerDistance ahead. With the plane at z=100, targets below z=94 are
		// removed and markers are requested below z=115.
		float num = airplanePos.z - 6f;
		float num2 = airplanePos.z + this.showObjectiveMarkerDistance;
		// Walks backwards because RemoveTargetObject removes the current entry from
		// currentTargets.
		for (int num3 = this.currentTargets.Count; --num3 > -1; )
		{
			GameObject gameObject = this.currentTargets[num3];
			Vector3 position = gameObject.transform.position;
			if (position.z < num)
			{
				this.RemoveTargetObject(gameObject);
			}
			else if (position.z < num2 && !this.requestedMarkers.Contains(gameObject))
			{
				this.guiState.hud.missionRelatedUIHandler.RequestMarker(gameObject, new Vector2(0f, this.GetMarkerHeight(this.currentObjectiveType)), MissionType.hitBreakables);
				this.requestedMarkers.Add(gameObject);
			}
		}
	}

	/// <summary>
	/// Returns whether targets of the given type exist ahead, filling matchingObjects with them; a
	/// type not handled here, or no spawn controller, gives false.
	/// </summary>
	private bool ValidateObjectiveType(WorldEventType next, List<GameObject> matchingObjects)
	{
		if (this.worldSpawnController != null)
		{
			switch (next)
			{
			case WorldEventType.playerPickup:
				if (this.worldSpawnController != null && this.worldSpawnController.activeSpawnpoints != null)
				{
					// Accepts only pickup spawnpoints with a live object whose classification is
					// one of the special pickups and that lies in the range window.
					List<SpawnpointLocation> list = this.worldSpawnController.activeSpawnpoints.FindAll((SpawnpointLocation item) => item.type == SpawnpointLocation.Type.pickup && item.spawnedObject != null && Array.IndexOf<PickupClassification>(this.possibleSpecialPickups, item.pickupClassification) != -1 && this.TestSpawnPointInRange(item));
					this.AddSpawnpointsToMatchList(list, matchingObjects);
					return list.Count > 0;
				}
				break;
			case WorldEventType.playerBounced:
				if (this.worldSpawnController != null && this.worldSpawnController.activeSpawnpoints != null)
				{
					// Moving props only, and only those facing mostly along z, so the plane meets
					// them roughly head-on.
					List<SpawnpointLocation> list2 = this.worldSpawnController.activeSpawnpoints.FindAll((SpawnpointLocation item) => item.type == SpawnpointLocation.Type.propActor && item.actorSpeed != ActorSpeed.none && this.TestSpawnPointInRange(item) && this.TestObjectAlignment(item.spawnedObject));
					this.AddSpawnpointsToMatchList(list2, matchingObjects);
					return list2.Count > 0;
				}
				break;
			case WorldEventType.forceTriggered:
				if (this.worldSpawnController != null && this.worldSpawnController.customSpawnpoints != null)
				{
					// Force-trigger spawnpoints are taken regardless of their distance from the
					// plane.
					List<BaseCustomSpawnpoint> list3 = this.worldSpawnController.customSpawnpoints.FindAll((BaseCustomSpawnpoint item) => item is ForceTriggerSpawnpoint);
					if (matchingObjects != null && list3 != null)
					{
						matchingObjects.Clear();
						foreach (BaseCustomSpawnpoint current in list3)
						{
							matchingObjects.Add(current.gameObject);
						}
					}
					return list3.Count > 0;
				}
				break;
			case WorldEventType.flyThrough:
				return this.CheckComponentInRange(this.FindComponentsInActiveChunks<FlyThroughTrigger>(), matchingObjects);
			case WorldEventType.breakObject:
				return this.CheckComponentInRange(this.FindComponentsInActiveChunks<BreakableObject>(), matchingObjects);
			}
		}
		return false;
	}

	/// <summary>
	/// Adds components inside the z window and angle cone. With the plane at the origin, an object
	/// at (20,0,30) is about 34 degrees off forward and is kept; one at (40,0,30) is about 53
	/// degrees off and is rejected.
	/// </summary>
	private bool CheckComponentInRange(MonoBehaviour[] components, List<GameObject> matchingObjects)
	{
		if (components == null)
		{
			return false;
		}
		if (matchingObjects == null)
		{
			// A list created here is local, so the result is only the return value.
			matchingObjects = new List<GameObject>();
		}
		if (components.Length > 0)
		{
			Vector3 airplanePos = this.GetAirplanePos();
			float num = airplanePos.z + this.minObjectiveTypeZ;
			float num2 = airplanePos.z + this.maxObjectiveTypeZ;
			MonoBehaviour[] array = components;
			for (int i = 0; i < array.Length; i++)
			{
				MonoBehaviour monoBehaviour = array[i];
				Vector3 position = monoBehaviour.transform.position;
				if (position.z > num && position.z < num2 && Vector3.Angle(Vector3.forward, position - airplanePos) < this.maxObjectiveAngle)
				{
					matchingObjects.Add(monoBehaviour.gameObject);
				}
			}
		}
		return matchingObjects.Count > 0;
	}

	private bool TestObjectAlignment(GameObject gameObject)
	{
		if (gameObject == null)
		{
			return false;
		}
		Vector3 forward = gameObject.transform.forward;
		// True when the object's forward vector is closer to the z axis than to the x axis.
		return Mathf.Abs(forward.z) > Mathf.Abs(forward.x);
	}

	private bool TestSpawnPointInRange(SpawnpointLocation point)
	{
		if (point == null)
		{
			return false;
		}
		Vector3 airplanePos = this.GetAirplanePos();
		float num = airplanePos.z + this.minObjectiveTypeZ;
		float num2 = airplanePos.z + this.maxObjectiveTypeZ;
		if (point != null && point.spawnedObject != null)
		{
			Vector3 position = point.spawnedObject.transform.position;
			if (position.z > num && position.z < num2 && Vector3.Angle(Vector3.forward, position - airplanePos) < this.maxObjectiveAngle)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects components of type T from every spawned chunk under the active spawnpoints; returns
	/// null without a spawn controller.
	/// </summary>
	private T[] FindComponentsInActiveChunks<T>() where T : MonoBehaviour
	{
		if (this.worldSpawnController == null || this.worldSpawnController.activeSpawnpoints == null)
		{
			return null;
		}
		List<T> list = new List<T>();
		List<SpawnpointLocation> list2 = this.worldSpawnController.activeSpawnpoints.FindAll((SpawnpointLocation item) => item.type == SpawnpointLocation.Type.chunk);
		foreach (SpawnpointLocation current in list2)
		{
			if (!(current.spawnedObject == null))
			{
				list.AddRange(current.spawnedObject.GetComponentsInChildren<T>());
			}
		}
		return list.ToArray();
	}

	private Vector3 GetAirplanePos()
	{
		// Falls back to the world origin when no player or motion handler is present.
		return (!(this.playerController == null) && this.playerController.motionHandler != null) ? this.playerController.motionHandler.airplaneMovementPos : Vector3.zero;
	}

	private void AddSpawnpointsToMatchList(List<SpawnpointLocation> locations, List<GameObject> matchingObjects)
	{
		if (matchingObjects != null && locations != null)
		{
			// Replaces, not appends to, the caller's list.
			matchingObjects.Clear();
			using (List<SpawnpointLocation>.Enumerator enumerator = locations.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SpawnpointLocation current = enumerator.Current;
					matchingObjects.Add(current.spawnedObject);
				}
			}
		}
	}

	private IEnumerator UpdateUI()
	{
		if (this.uiOverlay == null)
		{
			yield break;
		}
		// Both fades start in the same frame, and LoadIcons swaps the sprites between them.
		this.uiTopBarIcon.DOFade(0f, 0.25f);
		this.LoadIcons();
		this.uiTopBarIcon.DOFade(1f, 0.5f);
		if (this.uiOverlay != null && this.uiAnimation != null)
		{
			this.uiAnimation.gameObject.SetActive(true);
			// Rewinds and waits one frame before playing so the icon animation starts from its
			// first frame; the object is hidden once it stops.
			this.uiAnimation.Rewind();
			yield return null;
			AnimationHelper.PlayFirstAvailableAnimation(this.uiAnimation, WrapMode.Once);
			while (this.uiAnimation.isPlaying)
			{
				yield return null;
			}
			this.uiAnimation.gameObject.SetActive(false);
		}
	}

	private void LoadIcons()
	{
		if (this.uiAnimIcon != null && this.uiTopBarIcon != null && MissionLibrary.Instance.MissionAllInOneInfo != null)
		{
			MissionAllInOneInfo missionAllInOneInfo = null;
			// Pickup objectives need a library entry matching both event type and pickup class,
			// since several pickups share one event type; other types match on event type alone.
			if (this.currentObjectiveType == WorldEventType.playerPickup)
			{
				missionAllInOneInfo = MissionLibrary.Instance.MissionAllInOneInfo.Find((MissionAllInOneInfo item) => item.eventType == WorldEventType.playerPickup && item.pickupClassification == this.currentObjectivePickupClass);
			}
			else
			{
				missionAllInOneInfo = MissionLibrary.Instance.MissionAllInOneInfo.Find((MissionAllInOneInfo item) => item.eventType == this.currentObjectiveType);
			}
			if (missionAllInOneInfo != null)
			{
				this.uiAnimIcon.sprite = missionAllInOneInfo.icon;
				this.uiTopBarIcon.sprite = missionAllInOneInfo.icon;
			}
		}
	}
}
