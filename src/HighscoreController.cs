/*
 * Fetches the player's per-mission highscores for the currently chosen city and keeps them in a
 * dictionary keyed by mission. A successful response is also handed to the XP controller, so one
 * request loads both highscores and mission progress.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class HighscoreController
{
    BackendManager backend;
    UserDataManager userManager;
    /// <summary>
    /// Null until the first successful load.
    /// </summary>
    public Dictionary<MissionType, int> CityScoreDictonary;

    public HighscoreController(UserDataManager parentManager, BackendManager jetsbackend)
    {
        this.backend = jetsbackend;
        this.userManager = parentManager;
    }

    public void RetreiveHighscoreOfCity(Action onLoadCallback = null)
    {
        CityType myCity = userManager.menuChoices.cityType;

        // In offline mode no request is sent; the callback runs at once and the stored scores stay
        // as they are.
        if (UserDataManager.OfflineModusEnabled)
        {
            if (onLoadCallback != null)
            {
                onLoadCallback();
            }
        } else
        {
            backend.GetAllHighscores(myCity, 
                MissionType.undefined, 
                delegate(BackendManager.ResponseType responseType, object responseData)
                {
                    OnGetAllHighscores(responseType, responseData, onLoadCallback);
                }, 
                true);
        }
    }

    void OnGetAllHighscores(BackendManager.ResponseType responseType, object responseData, Action onLoadCallback)
    {
        // On failure the callback still runs and earlier scores stay.
        if (responseType != BackendManager.ResponseType.Success)
        {
            if (onLoadCallback != null)
            {
                onLoadCallback();
            }
            return;
        }

        // A fresh dictionary each time, so missions missing from the new response lose their old
        // scores.
        CityScoreDictonary = new Dictionary<MissionType, int>();
        parseServerResult((JArray)responseData);
        userManager.xpController.ParseInitialServerResults((JArray)responseData);

        if (onLoadCallback != null)
        {
            onLoadCallback();
        }
    }

    void parseServerResult(JArray jArray)
    {
        for (int i = 0; i < jArray.Count; i++)
        {
            JObject jMission = (JObject)jArray[i];
            MissionType missionType = MissionType.undefined;
            int highscoreValue = 0;
            if (jMission["id"] != null)
            {
                int id = (int)jMission["id"];
                missionType = (MissionType)id;
            }
            if (jMission["scores"] != null)
            {
                JObject jScores = (JObject)jMission["scores"];
                if (jScores["highscore"] != null)
                {
                    highscoreValue = (int)jScores["highscore"];
                }
            }
            if (missionType != MissionType.undefined)
            {
                // Dictionary.Add throws if the response lists the same mission id twice.
                CityScoreDictonary.Add(missionType, highscoreValue);
            }
        }
    }

    /// <summary>
    /// Returns 0 before any load and for missions not in the response.
    /// </summary>
    public int GetHighscoreOfChallenge(MissionType missionType)
    {
        if(CityScoreDictonary != null && CityScoreDictonary.ContainsKey(missionType))
        {
            return CityScoreDictonary[missionType];
        }
        return 0;
    }
}
