/*
 * Holds inspector-set settings for an actor spawn point, such as allowed classifications, speed,
 * spawn probability and orientation; it has no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorSpawnPointInfo : MonoBehaviour
{
	public List<ActorClassification>	classifications;
	public float						triggerOffset;
    public  ActorEasing                 easing;
	public ActorSpeed					speed		= ActorSpeed.normal;
	public SpawnProbability				probability	= SpawnProbability.always;
	public float splinePointOfInterest = 0.5f;

	public Vector3 orientation = new Vector3(0,0,0);
}
