/*
 * Base class for world handlers that share a spawn controller, a motion handler and a speed
 * controller. Initialize stores these and fetches the world event controller. Every other hook is
 * an empty virtual method, so a subclass overrides only the update and spawnpoint or player events
 * it reacts to.
 */
using UnityEngine;

public class BaseWorldHandler
{
	protected WorldSpawnController parent;
	protected AirplaneMotionHandler motionController;
	protected GameSpeedController gameSpeedController;
	protected WorldEventController worldEventController;
	
	public virtual void Initialize(WorldSpawnController parent, AirplaneMotionHandler motionController,
	                               GameSpeedController gameSpeedController)
	{
		this.parent = parent;
		this.motionController = motionController;
		this.gameSpeedController = gameSpeedController;

		// The reference is read once from the global access point, so whatever instance it holds
		// at initialization is the one used from then on.
		worldEventController = GameplayAccesPoint.Instance.worldEventController;
	}
	
	public virtual void Dispose() {}

	public virtual void UpdateGameTime(float globalGameTime, float deltaGameTime){}
	
	public virtual void NotifySpawnpointCreated(SpawnpointLocation location){}
	public virtual void NotifySpawnpointPreSpawn(SpawnpointLocation location){}
	public virtual void NotifySpawnpointPostSpawn(SpawnpointLocation location){}
	public virtual void NotifySpawnpointRemoved(SpawnpointLocation location){}
	public virtual void NotifyPickupTriggerd(ResourcePickupInfo pickupInfo, GameObject sourceObject) {}
	public virtual void NotifyPlayerRespawn(Vector3 playerSpawnPos, Vector2 gridCenter){}
	public virtual void NotifyPlayerInvulnerable(Vector3 playerSpawnPos, float clearRange){}
}
