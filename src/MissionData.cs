/*
 * Per-mission progress record: current and previous XP, lock state and unlock price.
 */
using UnityEngine;
using System;

[Serializable]
public class MissionData
{
    public MissionType mission;
    public ExperienceData currentXP;
    public ExperienceData oldXP;
    public bool isLocked;
    public int price;
    public int offerId;
}
