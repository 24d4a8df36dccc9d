/*
 * Clears world objects once they fall behind the camera and clears the area around a respawning
 * player. Each update compares active spawnpoints with the main camera's position shifted back by
 * clippingZOffset. Chunks, stationary props and pickups go back to the parent's pools, and their
 * spawnpoints are disposed. The update also moves custom spawnpoints between their in-range and
 * out-of-range states. On respawn, a setting chooses between destroying nearby props and forcibly
 * removing spawnpoints around a point ahead of the player.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WorldClippingHandler : BaseWorldHandler
{
	private const float respawnClearRangeInSeconds = 2f;
	/// <summary>
	/// Subtracted from the camera z, so objects are removed only once the camera is this far past
	/// their end.
	/// </summary>
	public float clippingZOffset;

	public override void NotifyPlayerRespawn(Vector3 playerSpawnPos, Vector2 gridCenter)
	{
		// Example: spawn z 500 with clear range 40 gives a removal test position of z 540.
		var clearRange = GlobalGameplaySettings.Values.World.PlayerRespawnClearRange;

		// Default behavior
		if (!GlobalGameplaySettings.Values.World.RemoveObjectsOnPlayerRespawn)
		{
			HideAllInteractiveProps(playerSpawnPos, clearRange, gridCenter);
			NotifyActiveBaseFXComponentsOfSpawning(playerSpawnPos, clearRange);
			
			return;
		}
		
		// Adhoc things
		if (motionController == null || gameSpeedController == null) {
			Jets.LogWarning("NotifyPlayerRespawn error!");
			return;
		}

		var testPos = playerSpawnPos + new Vector3(0, 0, clearRange);

		// Test game objects
		TestSpawnpointPos(parent.activeSpawnpoints, testPos, true, true);
		TestSpawnpointPos(parent.pendingSpawnpoints, testPos, true, true);
	}

	/// <summary>
	/// Every BaseFXComponent on or under an active spawned object is told where the player respawns
	/// and how wide the clear range is.
	/// </summary>
	void NotifyActiveBaseFXComponentsOfSpawning(Vector3 playerSpawnPos, float clearRange)
	{
		foreach (var point in parent.activeSpawnpoints)
		{
			if (point.spawnedObject == null) {
				continue;
			}
			var filters = point.spawnedObject.GetComponentsInChildren<BaseFXComponent>();
			foreach (var filter in filters) {
				filter.NotifyPlayerRespawn(playerSpawnPos, clearRange);
			}
		}
	}
	
	public override void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		var mainCam = Camera.main;

		if (mainCam == null || parent == null) {
			return;
		}
		
		var testPos = mainCam.transform.position;
		
		// Test game objects
		if (parent.activeSpawnpoints != null && parent.activeSpawnpoints.Count > 0)
		{
			TestSpawnpointPos(parent.activeSpawnpoints, testPos);
		}
		
		// Test Coin lines
		if (parent.customSpawnpoints != null && parent.customSpawnpoints.Count > 0)
		{
			TestCustomSpawnpoint(parent.customSpawnpoints, testPos);
		}
	}
	
	#region Private test methods
	
	/// <summary>
	/// testPos is a copy, so subtracting the offset does not change the caller's vector. The list
	/// is walked backwards so removals keep unvisited indices valid.
	/// </summary>
	private void TestSpawnpointPos(List<SpawnpointLocation> list, Vector3 testPos, bool skipChunks = false, bool forceRemove = false)
	{
		if (list == null || list.Count == 0) {
			return;
		}
		
		testPos.z -= clippingZOffset;
		
		int idx = list.Count;
		while (--idx > -1)
		{
			bool movedToPool = false;
			SpawnpointLocation point = list[idx];

			// handle actors
			if (point.type == SpawnpointLocation.Type.propActor){
				// Actors are not judged by bounds; their handler decides disposal from the test
				// position.
				if (point.actorHandler != null && point.actorHandler.CheckDisposal(testPos))
				{
					if (worldEventController != null) {
						worldEventController.NotifyWorldEvent(WorldEventType.worldObjectDisabled, point.spawnedObject, WorldEventObjectType.actor);
					}
					
					movedToPool = true;
				}
			}
			// Handle other stuff
			else if (testPos.z > point.worldBounds.max.z || point.clippingHandling == SpawnpointLocation.ClippingHandling.forceRemove)
			{
				switch (point.type)
				{
				case SpawnpointLocation.Type.chunk:
					if (skipChunks) {
						continue;
					}
					// Before the chunk is pooled, its layouts are disabled and the motion
					// controller is updated with the chunk's end snap.
					WorldSpawnHelper.DisableChunkLayouts(point.spawnedObject); // will revert back to intact as soon as chunk is re-used
					parent.chunkPool.Store(point.spawnedObject);
					parent.UpdateMotionController(point.endSnappoint);
					break;
				case SpawnpointLocation.Type.propsStationary:
					if (worldEventController != null) {
						worldEventController.NotifyWorldEvent(WorldEventType.worldObjectDisabled, point.spawnedObject, WorldEventObjectType.prop);
					}
					
					parent.propPool.Store(point.spawnedObject);
					break;
				case SpawnpointLocation.Type.pickup:
					if (worldEventController != null) {
						worldEventController.NotifyWorldEvent(WorldEventType.worldObjectDisabled, point.spawnedObject, WorldEventObjectType.pickup);
					}
					
					parent.pickupPool.Store(point.spawnedObject);
					break;
				}
				
				movedToPool = true;
			}
			
			if (movedToPool || forceRemove)
			{
				// Removal order: leave the list, notify the parent, reset FX components, then
				// dispose the point.
				list.RemoveAt(idx);

				parent.NotifySpawnpointRemoved(this, point);
				WorldSpawnHelper.ResetFXComponents(point.spawnedObject);
				point.Dispose();
			}
		}
	}



	/// <summary>
	/// Destroyed entries are dropped and inactive ones wait. Example with range 100 and camera z 0:
	/// a point at z 80 enters range. It leaves and is removed once it is behind the camera by more
	/// than clippingZOffset. The sub-range is tracked separately with its own distance.
	/// </summary>
	private void TestCustomSpawnpoint(List<BaseCustomSpawnpoint> list, Vector3 camPos)
	{
		int idx = list.Count;
		while (--idx > -1) {
			BaseCustomSpawnpoint point = list[idx];
			
			if (point == null || point.gameObject == null) {
				list.RemoveAt(idx);
				continue;
			}
			
			if (!point.gameObject.activeInHierarchy) {
				continue;
			}
			
			Vector3 point_pos = point.transform.position;
			
			if (point.state == BaseCustomSpawnpoint.State.outOfRange && point_pos.z < (camPos.z + point.range))
			{
				point.OnRangeEnter(parent.miscPool);
				point.state = BaseCustomSpawnpoint.State.inRange;
			}
			else if (point.state == BaseCustomSpawnpoint.State.inRange && point_pos.z < (camPos.z - clippingZOffset))
			{
				point.OnRangeExit(parent.miscPool);
				point.state = BaseCustomSpawnpoint.State.outOfRange;
				list.RemoveAt(idx);
			}
			
			if (point.subState == BaseCustomSpawnpoint.State.outOfRange && point_pos.z < (camPos.z + point.subRange))
			{
				point.OnSubRangeEnter();
				point.subState = BaseCustomSpawnpoint.State.inRange;
			}
		}
	}
	
	/// <summary>
	/// Actors are destroyed rather than pooled when they are within the clear range on either side
	/// of the spawn z or when they are moving. Stationary props are destroyed unless their bounding
	/// box starts beyond spawn z plus the clear range, which includes props behind the player.
	/// </summary>
	private void HideAllInteractiveProps(Vector3 playerSpawnPos, float clearRange, Vector2 gridCenter)
	{
		if (parent == null || parent.activeSpawnpoints == null) {
			return;
		}

		int idx = parent.activeSpawnpoints.Count;
		while (--idx > -1)
		{
			SpawnpointLocation point = parent.activeSpawnpoints[idx];
			
			if (point.type == SpawnpointLocation.Type.propActor)
			{
				if (point.spawnedObject != null)
				{
					var inClearZRange = Mathf.Abs(point.spawnedObject.transform.position.z - playerSpawnPos.z) < clearRange;
					
					// If the world has just been initialized, remove all actors, otherwise clear them if they are moving
					if (inClearZRange || (point.actorHandler != null && point.actorHandler.isMoving))
					{
						GameObject.Destroy(point.spawnedObject);
						parent.activeSpawnpoints.RemoveAt(idx);
					}
				}
			}
			else if (point.type == SpawnpointLocation.Type.propsStationary)
			{
				GameObject propObject = point.spawnedObject.gameObject;
				var bounds = GameObjectHelper.GetAABoundingBox(propObject, true);

				if (bounds.min.z > playerSpawnPos.z + clearRange) {
					continue;
				}
				
				if (point.spawnedObject != null)
				{
					GameObject.Destroy(point.spawnedObject);
				}
				parent.activeSpawnpoints.RemoveAt(idx);
			}
		}
	}
	#endregion
	
	
}
