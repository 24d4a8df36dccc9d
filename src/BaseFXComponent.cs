/*
 * Base for spawned effect objects, giving empty virtual Init, Reset and player-respawn hooks to
 * override.
 */
using UnityEngine;

public class BaseFXComponent : MonoBehaviour {
	public virtual void Init(SpawnpointLocation.Type type, object customParam) {
	}

    public virtual void Reset()
    {
    }

	public virtual void NotifyPlayerRespawn(Vector3 playerSpawnPos,float clearRange) {}
}
