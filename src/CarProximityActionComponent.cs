/*
 * Sets a car prop's proximity warning to the CarHorn1 sound, the CarFlashLights prefab and an 8
 * unit range, all applied after base.Init.
 */
using UnityEngine;

public class CarProximityActionComponent : BaseProximityActionComponent
{
	public CarProximityActionComponent ()
	{
	}

	public override void Init (SpawnpointLocation.Type type, object customParam)
	{
		base.Init (type, customParam);
		enterRangeSound = "CarHorn1";
		enterRangePrefabName = "CarFlashLights";
		enterRangeDistance = 8;
	}

	public override void NotifyProximity ()
	{
		base.NotifyProximity ();
        if (doLogs)
        {
            Jets.Log("Notify proximity of car", gameObject);
        }
	}
}
