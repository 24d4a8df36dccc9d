/*
 * Component on a coin spawn box giving its mission types, coin pattern and spiral coin count.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinSpawnBoxInfo : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    public List<MissionType> includedMissionTypes = new List<MissionType>();

    public CoinPaternType patern = CoinPaternType.grid;
    public int spiralCoinsCount = -1;
}
