/*
 * Keeps the player's per-mission XP, lock state and unlock prices, and updates them from backend
 * responses. The full list is rebuilt by ParseInitialServerResults from the same highscore array
 * the highscore controller receives. Game results then update single entries through
 * ParseGhostResponse, and purchases through BuyMission. MissionData is a class, so every Find
 * returns the live list entry, and setting a field on it changes the stored state.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class ExperienceController
{
    BackendManager backend;
    UserDataManager userManager;

    /// <summary>
    /// Empty until ParseInitialServerResults runs; every lookup below searches this list by mission
    /// type.
    /// </summary>
    public List<MissionData> ExperienceData;
    /// <summary>
    /// When set before parsing, any mission whose server data carries an "unlocked" key is stored
    /// as unlocked.
    /// </summary>
    public bool unlockMissions = false;

    public ExperienceController(UserDataManager parentManager, BackendManager jetsbackend)
    {
        this.backend = jetsbackend;
        this.userManager = parentManager;
        this.ExperienceData = new List<MissionData>();
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    public bool IsEverythingUnlocked()
    {
        bool everythingUnlocked = true;
        for (int i = 0; i < ExperienceData.Count; i++)
        {
            if(ExperienceData[i].isLocked)
            {
                everythingUnlocked = false;
                break;
            }
        }
        return everythingUnlocked;
    }

    public MissionData GetMissionXP(MissionType missionType)
    {
        return ExperienceData.Find(
        delegate (MissionData item)
        {
            return item.mission == missionType;
        }
        );
    }

    /// <summary>
    /// A mission missing from the list counts as locked.
    /// </summary>
    public bool IsLocked(MissionType missionType)
    {
        MissionData mission = ExperienceData.Find(
        delegate (MissionData item)
        {
            return item.mission == missionType;
        }
        );
        if (mission == null)
        {
            return true;
        }
        return mission.isLocked;
    }

    /// <summary>
    /// If the mission is not in the list, the method returns without a request and the callback is
    /// never invoked.
    /// </summary>
    public void BuyMission(CityType city, MissionType type, ValidationDelegate callback)
    {
        MissionData myData = ExperienceData.Find(
          delegate (MissionData item)
          {
              return item.mission == type;
          }
          );

        if (myData == null)
        {
            return;
        }

        backend.BuyOffer(myData.offerId, true, delegate (BackendManager.ResponseType responseType, object responseData)
        {
            OnMissionPurchaseComplete(myData, responseType, responseData, callback);
        }, true);
    }

    /// <summary>
    /// On success the entry is unlocked and the caller is told before the inventory is updated from
    /// the response. On failure nothing changes and the callback gets false.
    /// </summary>
    void OnMissionPurchaseComplete(MissionData data, BackendManager.ResponseType responseType, object responseData, ValidationDelegate callback)
    {
        if (responseType != BackendManager.ResponseType.Success)
        {
            callback.Invoke(false, string.Empty);
            return;
        }
        MissionData myData = data;
        myData.isLocked = false;
        callback.Invoke(true, string.Empty);
        JObject jObject = (JObject)responseData;

        userManager.inventoryController.ParseResponse(jObject);
        AnalyticsHelper.HandleUnlockedMissionByBuying(myData.mission);
    }

    public void ParseInitialServerResults(JArray jArray)
    {
        // Cleared first, so entries from an earlier load never survive.
        ExperienceData.Clear();
        for (int i = 0; i < jArray.Count; i++)
        {
            JObject jMission = (JObject)jArray[i];
            MissionData data = new MissionData();
            data.currentXP = new ExperienceData();
            if (jMission["id"] != null)
            {
                int id = (int)jMission["id"];
                // Without an "id" the mission keeps the enum default, and if that equals undefined
                // the entry is dropped below.
                data.mission = (MissionType)id;
            }

            if (jMission["scores"] != null)
            {
                ParseScores((JObject)jMission["scores"], ref data);
            }

            if (jMission["mission_data"] != null)
            {
                ParseMissionData((JObject)jMission["mission_data"], ref data);
            }
            // Records the starting XP state in oldXP before any game result arrives.
            data.oldXP = data.currentXP;

            if (data.mission != MissionType.undefined)
            {
                ExperienceData.Add(data);
            }
        }
       
    }

    /// <summary>
    /// Reads reward ids from xp_data.unlocked_reward and drops non-numeric entries, so ["3","x",7]
    /// gives [3,7]. Returns an empty array when either key is absent.
    /// </summary>
    public int[] GetWingsFromGhostResponse(JObject jObj)
    {
        int[] rewards = new int[0];
        if (jObj["xp_data"] == null)
        {
            return rewards;
        }
        JObject xp_data = (JObject)jObj["xp_data"];
        if (xp_data["unlocked_reward"] != null)
        {
            JArray jRewards = (JArray)xp_data["unlocked_reward"];
            List<int> rewardIds = new List<int>();
            for(int i = 0; i < jRewards.Count; i++)
            {
               
                int newWingId = 0;
                string wingId = jRewards[i].ToString();
                if(int.TryParse(wingId, out newWingId))
                {
                    rewardIds.Add(newWingId);
                }
            }
            rewards = rewardIds.ToArray();
        }
        return rewards;
    }

    public void ParseGhostResponse(JObject jObj)
    {
        if (jObj["xp_data"] == null)
        {
            return;
        }
        JObject xp_data = (JObject)jObj["xp_data"];
        
        MissionType playedMission = MissionType.undefined;
        if (xp_data["played_mission"] != null)
        {
            int missionId = -1;
            int.TryParse(xp_data["played_mission"].ToString(), out missionId);
            if(missionId != -1)
            {
                playedMission = (MissionType)missionId;
            }
        }

        // Unlocks are applied even when the played mission is unknown or missing from the list.
        ParseUnlock(xp_data);

        MissionData data = ExperienceData.Find(
         delegate (MissionData item)
         {
             return item.mission == playedMission;
         }
        );

        if (data == null)
        {
            return;
        }

        // oldXP takes the previous state before ParseScores overwrites currentXP, so the level
        // check below can spot a level-up.
        data.oldXP = data.currentXP;
        if (xp_data["new_data"] != null)
        {
            JObject jData = (JObject)xp_data["new_data"];
            ParseScores(jData, ref data);
            if (data.oldXP.Level != data.currentXP.Level)
            {
                AnalyticsHelper.HandleNewXPLevel(playedMission, data.currentXP.Level);
            }
        }
    }

    void ParseUnlock(JObject xp_data)
    {
        MissionType unlocksMissionType = MissionType.undefined;
        if (xp_data["unlocked_mission"] != null)
        {
            int unlockId = (int)xp_data["unlocked_mission"];
            unlocksMissionType = (MissionType)unlockId;
            AnalyticsHelper.HandleUnlockedMissionByXp(unlocksMissionType);
        }

        // With no "unlocked_mission" key this searches for undefined, which
        // ParseInitialServerResults never stores, so nothing is unlocked.
        MissionData data = ExperienceData.Find(
        delegate (MissionData item)
        {
            return item.mission == unlocksMissionType;
        }
        );

        if (data == null)
        {
            return;
        }

        data.isLocked = false;
    }

    void ParseMissionData(JObject jObject, ref MissionData missionData)
    {
        if (jObject["unlocked"] != null)
        {
            if (unlockMissions)
            {
                missionData.isLocked = false;
            }
            else
            {
                missionData.isLocked = !(bool)jObject["unlocked"];
            }
        }
        if (jObject["price_diamonds"] != null)
        {
            missionData.price = (int)jObject["price_diamonds"];
        }
        if (jObject["offer_id"] != null)
        {
            missionData.offerId = (int)jObject["offer_id"];
        }
    }

    void ParseScores(JObject jObject, ref MissionData missionData)
    {
        if (jObject["total_score"] != null)
        {
            missionData.currentXP.XP = (int)jObject["total_score"];
        }
        // "score" is read after "total_score", so when both are present "score" wins. It goes
        // through string parsing and throws on non-numeric text.
        if (jObject["score"] != null)
        {
            missionData.currentXP.XP = int.Parse(jObject["score"].ToString());
        }
        if (jObject["level"] != null)
        {
            missionData.currentXP.Level = (int)jObject["level"];
        }
        if (jObject["min_xp"] != null)
        {
            missionData.currentXP.min = (int)jObject["min_xp"];
        }
        if (jObject["max_xp"] != null)
        {
            missionData.currentXP.max = (int)jObject["max_xp"];
        }
    }
    
}
