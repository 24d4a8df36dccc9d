/*
 * Sets a boat prop's proximity warning to the BoatHorn sound, the BoatFlashLight prefab and a 14
 * unit range, all applied after base.Init.
 */
using UnityEngine;

public class BoatProximityActionComponent : BaseProximityActionComponent
{
	public BoatProximityActionComponent ()
	{
	}

	public override void Init (SpawnpointLocation.Type type, object customParam)
	{
		base.Init (type, customParam);
		enterRangeSound = "BoatHorn";
		enterRangePrefabName = "BoatFlashLight";
		enterRangeDistance = 14;
	}

	public override void NotifyProximity ()
	{
		base.NotifyProximity ();
        if (doLogs)
		    Jets.Log("Notify proximity of boat", gameObject);
	}
}
