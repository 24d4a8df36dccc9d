/*
 * Builds placeholder mission, score and power-up offer data without the server, reading mission
 * and power-up values straight from their enums. Each builder walks Enum.GetValues, which orders
 * members by numeric value, and fills one entry per value from fixed price tables.
 */
using UnityEngine;
using System;

public static class DummyDataHelper
{
    /// <summary>
    /// Gives one zero score per MissionType value, paired by index with the missions array.
    /// </summary>
    public static void CreateScores(out MissionType[] missions, out int[] scores)
    {
        missions = (MissionType[])Enum.GetValues(typeof(MissionType));
        scores = new int[missions.Length];
        for (int i = 0; i < missions.Length; i++)
        {
            scores[i] = 0;
        }
    }

    /// <summary>
    /// Every mission starts at level 0 with an XP range of 0 to 100.
    /// </summary>
    public static MissionData[] CreateExperienceData()
    {
        MissionType[] missions = (MissionType[])Enum.GetValues(typeof(MissionType));
        MissionData[] dummyXPData = new MissionData[missions.Length];
        for (int i = 0; i < missions.Length; i++)
        {
            MissionData newMissionData = new MissionData();
            newMissionData.mission = missions[i];
            newMissionData.currentXP = CreateEmptyExperience();
            newMissionData.oldXP = CreateEmptyExperience();
            // Only the entry at index 5 in value order starts unlocked; every other mission starts
            // locked.
            newMissionData.isLocked = i == 5 ? false : true;
            newMissionData.price = GetPriceBasedOnMission(newMissionData.mission);
            // The offer id is simply the enum index, not a server offer id.
            newMissionData.offerId = i;
            dummyXPData[i] = newMissionData;
        }
        return dummyXPData;
    }

    /// <summary>
    /// Index 0 of the power-up enum is skipped, so the result has one fewer entry and item i lands
    /// at i - 1. For example, four enum values give three offers with ids 1 to 3.
    /// </summary>
    public static OfferItem[] CreateOffers()
    {
        PowerUpTypes[] powerups = (PowerUpTypes[])Enum.GetValues(typeof(PowerUpTypes));
        OfferItem[] items = new OfferItem[powerups.Length - 1];
        for (int i = 1; i < powerups.Length; i++)
        {
            OfferItem item = new OfferItem();
            GetPowerupName(powerups[i], ref item);
            item.id = i;
            item.itemsIds = new int[] { i };
            items[i - 1] = item;
        }
        return items;
    }

    /// <summary>
    /// Power-up types missing from the switch keep an empty name and prices of 0.
    /// </summary>
    static void GetPowerupName(PowerUpTypes type, ref OfferItem item)
    {
        string name = string.Empty;
        int stampsPrice = 0;
        int diamondPrice = 0;

        switch(type)
        {
            case (PowerUpTypes.CoinMagnet):
                name = "Vacuum";
                stampsPrice = 180;
                diamondPrice = 1;
                break;
            case (PowerUpTypes.Multiplier):
                name = "Multiplier 2x";
                stampsPrice = 350;
                diamondPrice = 2;
                break;
            case (PowerUpTypes.Shield):
                name = "Bubble";
                stampsPrice = 850;
                diamondPrice = 8;
                break;
        }

        item.name = name;
        item.stampsPrice = stampsPrice;
        item.diamondPrice = diamondPrice;
    }

    /// <summary>
    /// Missions not listed in the switch cost 0.
    /// </summary>
    static int GetPriceBasedOnMission(MissionType missionType)
    {
        int price = 0;
        switch (missionType)
        {
            case (MissionType.hitAndRun_Pigeon):
                price = 30;
                break;
            case (MissionType.hitBreakables):
                price = 120;
                break;
            case (MissionType.survival):
                price = 50;
                break;
            case (MissionType.aerobatics):
                price = 80;
                break;
        }
        return price;
    }

    static ExperienceData CreateEmptyExperience()
    {
        ExperienceData data;
        data = new ExperienceData();
        data.min = 0;
        data.max = 100;
        data.XP = 0;
        data.Level = 0;
        return data;
    }
}
