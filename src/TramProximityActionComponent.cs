/*
 * Sets a tram prop's proximity warning to the TramBell sound, the TramFlashLight prefab and a 14
 * unit range, all applied after base.Init.
 */
using UnityEngine;

public class TramProximityActionComponent : BaseProximityActionComponent
{
	public TramProximityActionComponent ()
	{
	}

	public override void Init (SpawnpointLocation.Type type, object customParam)
	{
		base.Init (type, customParam);
		enterRangeSound = "TramBell";
		enterRangePrefabName = "TramFlashLight";
		enterRangeDistance = 14;
	}

	public override void NotifyProximity ()
	{
		base.NotifyProximity ();
        if (doLogs)
        {
            Jets.Log("Notify proximity of tram", gameObject);
        }
	}
}
