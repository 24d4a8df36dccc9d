using System;
using UnityEngine;

/// <summary>
/// One objective of the all-in-one mission: the world event (and pickup) that counts, and its HUD
/// icon.
/// </summary>
[Serializable]
public class MissionAllInOneInfo
{
    public WorldEventType eventType;
    public PickupClassification pickupClassification;
    public Sprite icon;
}
