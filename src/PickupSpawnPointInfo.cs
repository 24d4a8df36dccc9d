/*
 * Component giving a pickup spawn point its classification and spawn probability.
 */
using UnityEngine;

public class PickupSpawnPointInfo : MonoBehaviour
{
    public PickupClassification classification;
    public SpawnProbability probability = SpawnProbability.always;
}
