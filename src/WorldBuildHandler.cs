/*
 * Streams the level forward along z. Each game-time update walks the integer z steps between the
 * last processed step and the furthest view horizon. At each step it may place a chunk whose start
 * snap point meets the previous chunk's end snap point, and it spawns props and pickups from
 * pending spawnpoints that have come into range. Chunks come from the parent's pools and are
 * registered as active spawnpoints, and the layout picked for each chunk adds new pending
 * spawnpoints. A state machine of intro, enter, repeat and exit decides which chunk list of the
 * current scenery collection is used and when the scenery type changes.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class WorldBuildHandler : BaseWorldHandler
{
	/// <summary>
	/// Raised with the mission intro chunk after the spawning pass that created it.
	/// </summary>
	public WorldEvent<GameObject> OnMissionIntroChunkSpawned;

	/// <summary>
	/// True only for the first spawning pass, whose horizons are stretched by the startup
	/// multiplier.
	/// </summary>
	bool isStartup = true;
	
	GameObject spawnedIntroChunk;

	ChunkCollectionType currentSceneryType = ChunkCollectionType.street;
	ChunkCollectionType nextSceneryType = ChunkCollectionType.street;
	
	/// <summary>
	/// Starting in intro makes the first chunk come from the intro list and triggers the draw of
	/// the chunk budget.
	/// </summary>
	SpawnState chunkState = SpawnState.intro;

	/// <summary>
	/// First integer z step not yet processed; after each pass it jumps to the ceiled furthest
	/// horizon, so every step is handled once.
	/// </summary>
	float nearSpawnHorizon = 0f;
	/// <summary>
	/// Scales all view horizons; set below 1 by SetMissionIntroType when low detail is required.
	/// </summary>
	float qualityRangeMultiplier = 1f;
	
	/// <summary>
	/// World point where the next chunk's start snap must land; a chunk is only spawned for z steps
	/// beyond its z.
	/// </summary>
	Vector3 latestChunkEndSnapPoint;
	/// <summary>
	/// Passed with lastKnownChunkResourceID to the helper that picks chunks; its contents are
	/// managed there.
	/// </summary>
	Dictionary<int, int> repetitionTable = new Dictionary<int, int>();

	/// <summary>
	/// Number of chunks to take from the current scenery before a change of collection is drawn.
	/// </summary>
	int maxChunkSpawnCount;
	int currentChunkSpawnCount;
	/// <summary>
	/// Instance ID of the last picked chunk prefab, -1 before the first pick.
	/// </summary>
	int lastKnownChunkResourceID = -1;

	/// <summary>
	/// Makes the motion controller receive the start snap of the first chunk only.
	/// </summary>
	bool initialChunkOffsetSet = false;
	
	MissionType activeMissionType = MissionType.undefined;
	PickupClassification[] genericSpecialOverride = null;

    List<PickupClassification> exclusionsPickups = new List<PickupClassification>();
    List<Type> exclusionsFXComponents = new List<Type>();

    /// <summary>
    /// Passed by reference into layout filtering, so the helper can carry its value from one
    /// chunk's layout to the next.
    /// </summary>
    public float wingsLastKnownPos;


    #region Public setup

    /// <summary>
    /// Stores the mission type and lets the helper correct the current scenery type by reference.
    /// The next type is set to the same value so no scenery change is pending. The helper's result
    /// is returned as whether an intro exists, and the quality multiplier is reset before possibly
    /// being lowered for low-detail devices.
    /// </summary>
    public bool SetMissionIntroType(MissionType missionType)
	{
		activeMissionType = missionType;
		var hasIntro = WorldSpawnHelper.ValidateCurrentSceneryType(parent.levelDescriptor, activeMissionType, ref currentSceneryType);
		nextSceneryType = currentSceneryType;

		qualityRangeMultiplier = 1f;
		if (PerformanceManager.CheckLowDetailRequired()) {
			qualityRangeMultiplier = GlobalGameplaySettings.Values.World.LowQualitySpawnMultiplier;
		}

		return hasIntro;
	}
	
	public void SetGenericSpecialOverride(PickupClassification[] genericSpecialOverride)
	{
		this.genericSpecialOverride = genericSpecialOverride;
	}
	
	/// <summary>
	/// Appends to the list without clearing it, so exclusions from repeated calls add up and
	/// duplicates are kept.
	/// </summary>
	public void SetMissionPickupExclusions(params PickupClassification[] exclude)
	{
	    exclusionsPickups.AddRange(exclude);
	}
	
	public void SetMissionFXExclusions(params Type[] exclude)
	{
	    exclusionsFXComponents.AddRange(exclude);
	}
	
	#endregion

	
	
	#region Core spawning
	
	public override void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		HandleSpawning();
	}
	
	/// <summary>
	/// Example with multiplier 1, plane at z 10 and chunk, prop and pickup distances 100, 80 and
	/// 60: the horizons are 110, 90 and 70, and steps 0 to 109 are processed. If the plane next
	/// reaches z 10.5, the furthest edge ceils to 111 and only step 110 is processed.
	/// </summary>
	void HandleSpawning()
	{
		var startupMultiplier = isStartup ? GlobalGameplaySettings.Values.World.StartupSpawnDistanceMultiplier : 1;
		startupMultiplier *= qualityRangeMultiplier;
		// Cleared after the first use, so later passes use only the quality multiplier.
		isStartup = false;
		
		var currentZPos = motionController.airplaneMovementPos.z;
		var horizon = currentZPos + GlobalGameplaySettings.Values.World.ChunkViewingDistance * startupMultiplier;
		var horizonProps = currentZPos + GlobalGameplaySettings.Values.World.PropViewingDistance * startupMultiplier;
		var horizonPickups = currentZPos + GlobalGameplaySettings.Values.World.PickupViewingDistance * startupMultiplier;

		var maxZEdge = Mathf.Max(horizon, horizonProps, horizonPickups);
		// Both edges are ceiled to integers so consecutive passes meet without gap or overlap; if
		// the plane has not advanced, the loop is skipped.
		var startSpawnHorizon = (int)Mathf.Ceil(nearSpawnHorizon);
		var endSpawnHorizon = (int)Mathf.Ceil(maxZEdge);

		if (startSpawnHorizon < endSpawnHorizon)
		{
			for (var zIDX = startSpawnHorizon; zIDX < endSpawnHorizon; ++zIDX)
			{
				var baseRndValue = parent.levelRandomData.GetBaseRndValue(zIDX);
				
				// At most one chunk per step, and only inside the chunk horizon, not the larger
				// prop or pickup horizons. The new chunk moves the end snap forward, so the steps
				// it covers spawn nothing more.
				if (zIDX > latestChunkEndSnapPoint.z && zIDX < horizon) {
					SpawnChunk(zIDX, baseRndValue);
					parent.levelRandomData.ResetRandoms(endSpawnHorizon);
				}
				
				// Props and pickups are checked at every step, so points a chunk has just added at
				// this step are already tested here.
				SpawnProp(zIDX, baseRndValue, horizonProps);
				SpawnPickup(zIDX, baseRndValue, horizonPickups);
			}

			nearSpawnHorizon = endSpawnHorizon;
		}

		// If nobody is subscribed, the intro chunk is kept and handed to the first subscriber on a
		// later pass.
		if (OnMissionIntroChunkSpawned != null && spawnedIntroChunk != null) {
			OnMissionIntroChunkSpawned.Invoke(spawnedIntroChunk);
			spawnedIntroChunk = null;
		}
	}

	/// <summary>
	/// Points go to the parent's pending list, which SpawnProp and SpawnPickup scan; each point's
	/// listeners are told it was created. A null array is ignored.
	/// </summary>
	public void AddPointToPending(SpawnpointLocation[] points)
	{
		if (points == null) {
			return;
		}
		foreach (var point in points)
		{
			parent.pendingSpawnpoints.Add(point);
			
			if (point.eventListeners != null) {
				foreach (var handler in point.eventListeners) {
					handler.NotifyLocationCreated(point);
				}
			}
		}
	}
	
	/// <summary>
	/// Registers a spawned point with the parent's active list, which the clipping handler scans
	/// for removal, and tells its listeners it spawned.
	/// </summary>
	public void AddPointToActive(SpawnpointLocation point)
	{
		if (point == null) {
			return;
		}

		parent.activeSpawnpoints.Add(point);
	
		if (point.eventListeners != null) {
			foreach (var handler in point.eventListeners) {
				handler.NotifyLocationSpawned(point);
			}
		}
	}

	/// <summary>
	/// Custom spawnpoints are not spawned here; the clipping handler tests their range against the
	/// camera.
	/// </summary>
	public void AddCustomSpawnpoint(BaseCustomSpawnpoint[] points)
	{
		if (points == null) {
			return;
		}

		parent.customSpawnpoints.AddRange(points);
	}

	#endregion
	

	
	#region Chunk spawning

	/// <summary>
	/// The z step is passed as the time stamp, so every random value here is drawn for that step.
	/// </summary>
	void SpawnChunk(float fictionalTimeStamp, float baseRandom)
	{
		float chunkChangeRndValue = parent.levelRandomData.GetChunkChangeRndValue(fictionalTimeStamp);
		float chunkLayoutRndValue = parent.levelRandomData.GetChunkLayoutRndValue(fictionalTimeStamp);
		
		List<GameObject> chunkCollection = null;
		ChunkCollection thisCollection = parent.levelDescriptor.GetChunksByType(currentSceneryType);
		ChunkCollection newCollection = null;
		
		// Check if the next spawn should be of a different type
		if (chunkState == SpawnState.intro)
		{
			// Entering intro resets the chunk count and draws this collection's chunk budget from
			// its minimum and maximum.
			currentChunkSpawnCount = 0;
			maxChunkSpawnCount = parent.levelRandomData.GetChunkCountRndRange(thisCollection.minChunkSpawnCount, thisCollection.maxChunkSpawnCount);
		}
		else if (chunkState != SpawnState.intro && thisCollection != null)
		{
			// Decide if the next change-type should be another area
			// fetch a new collection based on the max spawn count
			if (currentChunkSpawnCount >= maxChunkSpawnCount) {
				newCollection = parent.levelDescriptor.GetChunkCollectionByRange(chunkChangeRndValue);
			}
			
			// Change the state
			var usedCollectionType = (newCollection != null) ? newCollection.type : currentSceneryType;
			// Drawing the same type keeps the current state; a different type starts an exit and
			// remembers the target type.
			if (usedCollectionType != currentSceneryType)
			{
				chunkState = SpawnState.exit;
				nextSceneryType = newCollection.type;
			}
		}

		// Set if this GameObject should be flagged as intro if it exists
		bool isMissionIntroChunk = false;
		
		if (thisCollection != null)
		{
			// Typical sequence: intro, repeat, repeat, exit of the old scenery, enter of the new
			// scenery, repeat. Exit swaps the current type, so the following chunk reads the enter
			// list of the new collection.
			switch (chunkState)
			{
				case SpawnState.intro:
					if (thisCollection.intro.Count > 0) {
						chunkCollection = WorldSpawnHelper.FilterChunksByMissionType(thisCollection.intro, activeMissionType);
                        // The chunk counts as a mission intro only when a mission type is set.
                        isMissionIntroChunk = (activeMissionType != MissionType.undefined);
                    } else {
						chunkCollection = thisCollection.repeat;
					}
					chunkState = SpawnState.repeat;
					break;
				case SpawnState.enter:
					chunkCollection = (thisCollection.enter.Count > 0) ? thisCollection.enter : thisCollection.repeat;
					chunkState = SpawnState.repeat;
					break;
				case SpawnState.repeat:
					chunkCollection = thisCollection.repeat;
					break;
				case SpawnState.exit:
					chunkCollection = (thisCollection.exit.Count > 0) ? thisCollection.exit : thisCollection.repeat;
					chunkState = SpawnState.enter;
					currentSceneryType = nextSceneryType;
					break;
			}
		}
		
		// instantiate the selected chunk
		if (chunkCollection != null && chunkCollection.Count > 0) {
			var chunkGO = InstantiateChunk(chunkCollection, fictionalTimeStamp, baseRandom, chunkLayoutRndValue);

			if (chunkGO != null && isMissionIntroChunk) {
				spawnedIntroChunk = chunkGO;
			}
		}
	}
	
	/// <summary>
	/// Picks a chunk prefab through the helper and fetches a pooled instance keyed by the prefab's
	/// instance ID. It then aligns the instance to the previous chunk's end snap, registers it as
	/// an active spawnpoint and queues the spawnpoints of one randomly chosen layout.
	/// </summary>
	GameObject InstantiateChunk(List<GameObject> collection, float fictionalTimeStamp, float baseRandom, float layoutRandom)
	{		
		if (collection == null || collection.Count == 0) {
			Jets.LogError("InstantiateChunk ERROR: collection null or empty.");
			return null;
		}
		
		GameObject pickedChunk = WorldSpawnHelper.GetRandomChunkByRange(repetitionTable, collection, baseRandom, lastKnownChunkResourceID);
		int chunkResourceID = pickedChunk.GetInstanceID();
		// Stored before the instance is fetched, so the next pick sees this chunk even if
		// placement below fails.
		lastKnownChunkResourceID = chunkResourceID;
		
		GameObject workObject = parent.chunkPool.FetchByResourceID(chunkResourceID, true);
		Transform workTransform = workObject.transform;
		ResourceChunkInfo chunkInfo = workObject.GetComponent<ResourceChunkInfo>();

		// Mirroring on x applies only to non-intro chunks with chunk info, when a flip random
		// value above 0.5 selects it. Otherwise the scale is set back to one, since the instance
		// comes from a pool.
		if (GlobalGameplaySettings.Values.World.RandomChunkFlipX && chunkInfo != null && chunkInfo.placement != ChunkPlacementType.intro)
		{
			var chunkFlip = parent.levelRandomData.GetChunkFlipRndValue(fictionalTimeStamp) > 0.5f;
			
			workTransform.localScale = chunkFlip ? new Vector3(-1, 1, 1) : Vector3.one ;
			// Child components that must not appear mirrored are adjusted to match the flip state.
			CorrectPropFlipping(chunkFlip, workObject);
		}

		// find and validate snap transforms inside
		Transform snapGroup = workTransform.Find("Snappoints");

		// On a missing snap group or snap point, null is returned before the chunk is positioned
		// or registered and before the chunk count is increased.
		if (snapGroup == null) {
			Jets.LogError("InstantiateChunk ERROR: 'Snappoints' group not found @" + workObject.name, workObject);
			return null;
		}

		Transform startSnapTransform = snapGroup.Find("SnappointStart");
		Transform endSnapTransform = snapGroup.Find("SnappointEnd");

		if (startSnapTransform == null || endSnapTransform == null) {
			Jets.LogError("InstantiateChunk ERROR: 'startSnapTransform' or 'endSnapTransform' not found at: " + workObject.name, workObject);
			return null;
		}

		// x and y are snapped by the helper with grid size 1; z is kept unrounded so chunk lengths
		// add up along the track.
		Vector3 snapA = new Vector3(
			WorldSpawnHelper.SnapToGridRound(startSnapTransform.position.x, 1),
			WorldSpawnHelper.SnapToGridRound(startSnapTransform.position.y, 1),
			startSnapTransform.position.z
		);

		Vector3 snapB = new Vector3(
			WorldSpawnHelper.SnapToGridRound(endSnapTransform.position.x, 1),
			WorldSpawnHelper.SnapToGridRound(endSnapTransform.position.y, 1),
			endSnapTransform.position.z
		);

		// Example with the pooled chunk at the origin, start snap z -20, end snap z 30 and
		// previous end z 100: the pivot offset is 20, so the chunk goes to z 120. Its start snap
		// lands at 100 and the new end is 150.
		var pivotOffset = workTransform.position - snapA;		// the distance between transform position and startsnap position
		Vector3 offSet = latestChunkEndSnapPoint + pivotOffset;	// new start position for this chunk
		
		latestChunkEndSnapPoint = offSet + snapB;				// the end snap point is where the next chunk should start

		// The start snap is read before the chunk is moved, so this is its position where the pool
		// left it.
		if (!initialChunkOffsetSet) {
			parent.UpdateMotionController(snapA);
			initialChunkOffsetSet = true;
		}
		
		// tell transform it's new position
		var objTransform = workObject.transform;
		objTransform.position = offSet;

		// wrap it into a SpawnpointLocation
		SpawnpointLocation loc = new SpawnpointLocation() {
			pos = workObject.transform.position,
			orientation = workObject.transform.eulerAngles,
			spawnedObject = workObject,
			endSnappoint = latestChunkEndSnapPoint
		};
		
		if (chunkInfo != null) {
			loc.placement = chunkInfo.placement;
		}

		// Calculate a preliminary bounding box
		Vector3 center = (snapA + snapB) / 2;
		center.z += offSet.z;
		Vector3 size = new Vector3(100f, 100f, Mathf.Abs(snapB.z - snapA.z));
		loc.worldBounds = new Bounds(center, size);
		
		// The chunk becomes active before its layout's points are queued.
		AddPointToActive(loc);
		
		// Prepare layouts
		var pickedLayout = WorldSpawnHelper.GetRandomLayoutFromChunk(workObject.transform, layoutRandom);
		if (pickedLayout != null) {
			AddPointToPending(WorldSpawnHelper.FilterSpawnpointsFromLayout(pickedLayout, genericSpecialOverride, ref wingsLastKnownPos));
			AddPointToPending(WorldSpawnHelper.FilterCoinBoxesFromLayout(pickedLayout, parent.levelRandomData, fictionalTimeStamp));
			AddCustomSpawnpoint(WorldSpawnHelper.FilterCustomSpawnpoints(pickedLayout));
		}

		// Add fx components to this GO
		WorldSpawnHelper.InitFXComponents(workObject, SpawnpointLocation.Type.chunk, null, exclusionsFXComponents);
		
		if (worldEventController != null) {
			worldEventController.NotifyWorldEvent(WorldEventType.chunkSpawned, workObject, null);
		}

		// Only chunks that were fully placed count toward the scenery budget.
		currentChunkSpawnCount++;

		return workObject;
	}

	/// <summary>
	/// Each SpawnFlipCorrectable child is flipped or restored to match the chunk's scale.
	/// </summary>
	void CorrectPropFlipping(bool flip, GameObject chunk)
	{
		if (chunk == null) {
			return;
		}

		SpawnFlipCorrectable[] flipBlocks = chunk.GetComponentsInChildren<SpawnFlipCorrectable>();
		
		foreach (SpawnFlipCorrectable obj in flipBlocks)
		{
			if (flip) {
				obj.FlipX();
			} else {
				obj.Restore();
			}
		}
	}
	
	/// <summary>
	/// Draws mesh-filter bounds in red, skinned renderer bounds in magenta and the given chunk
	/// bounds in cyan, including inactive children.
	/// </summary>
	void DrawChunkDebug(GameObject newObject, Bounds chunkBounds)
	{
		if (newObject == null) {
			return;
		}
		
		// Mesh filter bounds
		var meshFilters = newObject.GetComponentsInChildren<MeshFilter>(true);
		foreach (var filter in meshFilters)
		{
			if (filter.sharedMesh != null) {
				DebugHelper.DrawBounds(filter.sharedMesh.bounds, Color.red, 1000f,true);
			}
		}

		// Skinned mesh renderer bounds
		var skinnedMesh = newObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (var skinned in skinnedMesh)
		{
			DebugHelper.DrawBounds(skinned.bounds, Color.magenta, 1000f, true);
		}
		
		// Start|End snap points
		DebugHelper.DrawBounds(chunkBounds, Color.cyan, 1000f, true);
	}
	#endregion
	
	
	#region Prop spawning
	
	/// <summary>
	/// The pending list is walked backwards so RemoveAt does not shift entries not yet visited.
	/// Chunk, pickup and skip-handled points are left pending. Any other point in range is removed
	/// whether or not its probability test passed, so a failed roll discards it for good. The
	/// result reflects only the last spawn attempt.
	/// </summary>
	bool SpawnProp(float fictionalTimeStamp, float baseRandom, float currentZEdge)
	{
		bool spawnedAProp = false;
		float propRndValue = parent.levelRandomData.GetPropsRndValue (fictionalTimeStamp);

		int idx = parent.pendingSpawnpoints.Count;
		while (--idx > -1)
		{
			SpawnpointLocation point = parent.pendingSpawnpoints [idx];
			
			if (point.type == SpawnpointLocation.Type.chunk || point.type == SpawnpointLocation.Type.pickup) {
				continue;
			}
			
			if (point.clippingHandling == SpawnpointLocation.ClippingHandling.skip) {
				continue;
			}
			
			// Check if this prop is inside our spawn range 
			// Or if it sould be forcely spawned
			if (point.worldBounds.min.z < currentZEdge || point.clippingHandling == SpawnpointLocation.ClippingHandling.forceSpawn)
			{
				if (point.type == SpawnpointLocation.Type.propsStationary && WorldSpawnHelper.TestSpawnProbability(propRndValue, point.probability))
				{
					// A new random value is drawn only after a successful roll, so points that
					// fail share the previous value.
					propRndValue = parent.levelRandomData.GetPropsRndValue(fictionalTimeStamp);
					spawnedAProp = FetchStationaryProp (point, baseRandom);
				}
				else if (point.type == SpawnpointLocation.Type.propActor && WorldSpawnHelper.TestSpawnProbability(propRndValue, point.probability))
				{
					propRndValue = parent.levelRandomData.GetPropsRndValue(fictionalTimeStamp);
					spawnedAProp = FetchActorProp (point, baseRandom);
				}
				
				parent.pendingSpawnpoints.RemoveAt(idx);
			}
		}

		return spawnedAProp;
	}

	bool FetchStationaryProp(SpawnpointLocation point, float baseRandom)
	{
		// Props are looked up by the point's classifications; no match means nothing spawns.
		GameObject[] list = parent.levelDescriptor.GetPropByClassifications(point.propClassifications);

		if (list == null || list.Length == 0) {
			return false;
		}
		
		if (list != null && list.Length > 0)
		{
			Bounds bounds;
			var workTransform = FetchFromPropArray(list, point, baseRandom, SpawnpointLocation.Type.propsStationary, out bounds);
			
			if (worldEventController != null && workTransform != null) {
				worldEventController.NotifyWorldEvent(WorldEventType.worldObjectEnabled, workTransform.gameObject, WorldEventObjectType.prop);
			}
			
			return (workTransform != null);
		}
		return false;
	}
	
	bool FetchActorProp(SpawnpointLocation point, float baseRandom)
	{
		if (point == null || point.actorClassifications == null || point.actorClassifications.Length == 0) {
			return false;
		}
		
		// Actors are looked up by both classification and the point's speed.
		var list = parent.levelDescriptor.GetActorByClassAndType(point.actorClassifications, point.actorSpeed);

		if (list != null && list.Length > 0)
		{
			Bounds bounds;
			Transform workTransform = FetchFromPropArray(list, point, baseRandom, SpawnpointLocation.Type.propActor, out bounds);
			
			if (workTransform != null && point.actorHandler != null) {
                // Note: this order is important
                point.actorHandler.SetActorGameObject(motionController.airplaneMovementPos, workTransform.gameObject, bounds.extents.magnitude);
			}
			
			if (worldEventController != null) {
				worldEventController.NotifyWorldEvent(WorldEventType.worldObjectEnabled, workTransform.gameObject, WorldEventObjectType.actor);
			}
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks one prefab with the base random value and uses its instance ID as the pool key. The
	/// pooled copy receives the point's position, added rotation and scale. Its pool bounds become
	/// the point's world bounds, and the point joins the active list. The bounds are also returned
	/// for actor setup.
	/// </summary>
	Transform FetchFromPropArray(GameObject[] props, SpawnpointLocation point, float baseRandom,
	                             SpawnpointLocation.Type type, out Bounds bounds)
	{
		if (props == null || props.Length == 0) {
			bounds = new Bounds();
			return null;
		}
		var pickedResource = props.GetElementByRange(baseRandom);
		if (pickedResource == null) {
			bounds = new Bounds();
			return null;
		}

		int resourceID = pickedResource.GetInstanceID();
		bounds = parent.propPool.GetBoundsByResourceID(resourceID);
		GameObject workObject = parent.propPool.FetchByResourceID(resourceID, true);
		
		Transform workTransform = workObject.transform;
		
		workTransform.position = point.pos;
		workTransform.eulerAngles += point.orientation;
		workTransform.localScale = point.scale;
		
		point.spawnedObject = workObject;
		point.SetResourceToWorldBounds(parent.propPool.GetBoundsByResourceID(resourceID));

		// Add fx components to this GO
		WorldSpawnHelper.InitFXComponents(workObject, type, null, exclusionsFXComponents);
		AddPointToActive(point);

		return workTransform;
	}
	
	#endregion
	
	
	#region Pickup spawning

	/// <summary>
	/// Pending pickups are tested against the pickup horizon. All of them in one call share a
	/// single random value, which is never redrawn. Excluded classifications stay pending rather
	/// than being dropped.
	/// </summary>
	bool SpawnPickup(float fictionalTimeStamp, float baseRandom, float currentZEdge)
	{
		float propRndValue = parent.levelRandomData.GetPropsRndValue(fictionalTimeStamp);
		bool spawnedAPickup = false;

		int idx = parent.pendingSpawnpoints.Count;
		while (--idx > -1)
		{
			SpawnpointLocation point = parent.pendingSpawnpoints [idx];
			
			if (point.type != SpawnpointLocation.Type.pickup) {
				continue;
			}
			
			if (point.clippingHandling == SpawnpointLocation.ClippingHandling.skip) {
				continue;
			}

            if (exclusionsPickups != null && exclusionsPickups.Count > 0 && exclusionsPickups.Contains(point.pickupClassification)) {
                continue;
            }
			
			// Check if this prop is inside our spawn range 
			// Or if it sould be forcely spawned
			if ((point.worldBounds.min.z < currentZEdge || point.clippingHandling == SpawnpointLocation.ClippingHandling.forceSpawn))
			{
				// A level without pickups returns at the first point in range, leaving all points
				// pending.
				if (parent.levelDescriptor.pickups == null || parent.levelDescriptor.pickups.Length == 0) {
					return false;
				}

				if (WorldSpawnHelper.TestSpawnProbability(propRndValue, point.probability))
				{
					parent.NotifySpawnpointPreSpawn(this, point);
					
					GameObject[] list = parent.levelDescriptor.GetPickupsByClassifications(point.pickupClassification, point.pickupCustomKey);
					if (list != null && list.Length > 0){
						var pickedResource = list.GetElementByRange(baseRandom);
						if (pickedResource == null) {
							// Returning here stops the scan, so this point and the points not yet
							// visited stay pending for the next step.
							return false;
						}
						
						spawnedAPickup = true;
						
						int resourceID = pickedResource.GetInstanceID();
						point.SetResourceToWorldBounds(parent.pickupPool.GetBoundsByResourceID(resourceID));

						GameObject workObject = parent.pickupPool.FetchByResourceID(resourceID, true);
						Transform workTransform = workObject.transform;
						
						workTransform.position = point.pos;
						workTransform.eulerAngles += point.orientation;
						
						point.spawnedObject = workObject;

						// Add fx components to this GO
						WorldSpawnHelper.InitFXComponents(workObject, SpawnpointLocation.Type.pickup, point.pickupClassification, exclusionsFXComponents);
						AddPointToActive(point);
						
						if (worldEventController != null) {
							worldEventController.NotifyWorldEvent(WorldEventType.worldObjectEnabled, workObject, WorldEventObjectType.pickup);
						}
                        
						// Classifications whose numeric values lie strictly between 100 and 200
						// are also grouped into coin slices.
						if ((int)point.pickupClassification > 100 && (int)point.pickupClassification < 200) {
							AddToCoinSlice(point);
						}
						
						parent.NotifySpawnpointPostSpawn(this, point);
					}
				}
				
				parent.pendingSpawnpoints.RemoveAt(idx);
			}
		}

		return spawnedAPickup;
	}

	/// <summary>
	/// Groups points by exact z equality. Three pickups at z 250 in different lanes end up in one
	/// slice.
	/// </summary>
	void AddToCoinSlice(SpawnpointLocation point)
	{
		Vector3 pos = point.pos;
		CoinSlice slice = parent.activeCoinSlices.Find(item => item.zValue == pos.z);
		if (slice == null) {
			slice = new CoinSlice();
			slice.zValue = pos.z;
			parent.activeCoinSlices.Add(slice);
		}
		
		slice.coinPositions.Add(point);
	}
	
	#endregion
}
