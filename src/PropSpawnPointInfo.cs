/*
 * Component giving a prop spawn point its classifications and spawn probability.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropSpawnPointInfo : MonoBehaviour
{
    public List<PropClassification> classifications;
    public SpawnProbability probability = SpawnProbability.average;
}
