/*
 * Sets a bus prop's proximity warning to the CarHorn3 sound, the BusFlashLights prefab and a 12
 * unit range, all applied after base.Init.
 */
using UnityEngine;

public class BusProximityActionComponent : BaseProximityActionComponent
{
	public BusProximityActionComponent ()
	{
	}

	public override void Init (SpawnpointLocation.Type type, object customParam)
	{
		base.Init (type, customParam);
		enterRangeSound = "CarHorn3";
		enterRangePrefabName = "BusFlashLights";
		enterRangeDistance = 12;
	}

	public override void NotifyProximity ()
	{
		base.NotifyProximity ();
		if (doLogs)
        {
            Jets.Log("Notify proximity of bus", gameObject);
        }
	}
}
