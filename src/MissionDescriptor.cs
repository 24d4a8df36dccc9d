/*
 * Serializable settings of one mission: its type, whether it is available, its exclusion and its
 * sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionDescriptor
{
    public MissionType type;
    public bool available;
    public Sprite carouselImage;
    public MissionExclussion exclussions;
    public Sprite hudIcon;
    public Sprite missionFXIcon;
    public Sprite pickupMarker;
}
