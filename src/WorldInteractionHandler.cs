/*
 * On each game-time update, every active actor spawnpoint with a handler is updated with the
 * airplane position, the configured forward velocity and the frame delta; all other spawnpoints
 * are ignored.
 */
using System;
using UnityEngine;

public class WorldInteractionHandler : BaseWorldHandler
{
	public override void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		HandleActors(deltaGameTime);
	}
	
	void HandleActors(float deltaGameTime)
	{
		if (parent.activeSpawnpoints == null || motionController == null) {
			return;
		}

		int idx = parent.activeSpawnpoints.Count;
		while (--idx > -1)
		{
			SpawnpointLocation point = parent.activeSpawnpoints [idx];
			if (point.type == SpawnpointLocation.Type.propActor && point.actorHandler != null) {
				point.actorHandler.Update(motionController.airplaneMovementPos, GlobalGameplaySettings.Values.AirplaneMovement.forwardVelocity, deltaGameTime);
			}
		}
	}
}
