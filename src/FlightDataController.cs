/*
 * Loads the player's booked trips from the backend, changes their state and claims their rewards,
 * mirroring each result in a local list. LoadAndParseTravels replaces flightData with a freshly
 * parsed list. SetFlightStatus and ClaimReward send changes and then apply any returned user data
 * to the inventory controller. Every request returns silently without a callback when no backend
 * manager is present.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using BackendCommunication;
using System;
using System.Collections.Generic;

public static class FlightDataHelper
{
    /// <summary>
    /// Formats as the day without a leading zero, the full month name in the current culture, and a
    /// four-digit year, joined by hyphens.
    /// </summary>
    public static string ParsedDate(DateTime time)
    {
        return time.ToString("d-MMMM-yyyy");
    }
}

/// <summary>
/// Fields that start at -1 mean the response omitted that key.
/// </summary>
public class FlightData
{
    public string hash;
    public int id = -1;
    public int userId = -1;
    public FlightDataStatus status;

    public string title;
    public string departureCode;
    public string departureFull;
    public string destinationCode;
    public string destinationFull;
    public string travelDate;
    public string travelTime;
    public long timestamp = -1;
    /// <summary>
    /// Only a positive value also sets travelDateTime to now in UTC plus this many seconds.
    /// </summary>
    public long secondsFromNow = -1;
    public FlightRewardData bookingReward;
    public FlightRewardData checkinReward;
    public bool isToday = false;
    public DateTime travelDateTime;
    public string[] zones;
}

/// <summary>
/// A -1 field means the response had no value for it.
/// </summary>
public class FlightRewardData
{
    public int reward_id = -1;
    public int coins = -1;
    public int diamonds = -1;
    public int offerId = -1;
}

public class FlightDataController
{
    private const string flightIdsSaveKey = "svdFids";

    private UserDataManager userDataManager;
    /// <summary>
    /// The list is swapped for a new instance on every successful load, so callers that keep the
    /// old reference miss later loads.
    /// </summary>
    public List<FlightData> flightData;
    BackendManager backendManager;

    public FlightDataController(UserDataManager userDataManager, BackendManager backendManager)
    {
        this.userDataManager = userDataManager;
        this.backendManager = backendManager;
        flightData = new List<FlightData>();
    }

    public void ClaimReward(string travelHash)
    {
        if (backendManager == null)
        {
            return;
        }
        backendManager.ClaimCheckinReward(travelHash, delegate (BackendManager.ResponseType responseType, object responseData)
        {
            OnRewardClaimed(responseType, responseData);
        }, false);
    }

    public void SetFlightStatus(string travelHash, string state, FlightRewardDelegate responce)
    {
        if (backendManager == null)
        {
            return;
        }
        backendManager.ChangeTravelState(travelHash, state,
            delegate (BackendManager.ResponseType responseType, object responseData)
            {
                OnStatusChanged(responseType, responseData, responce);
            }
            , false);
    }

    /// <summary>
    /// The callback receives the controller's list whether the request succeeds or fails.
    /// </summary>
    public void LoadAndParseTravels(FlightDataDelegate responce)
    {
        if (backendManager == null)
        {
            return;
        }
        backendManager.CheckTravels(delegate (BackendManager.ResponseType responseType, object responseData)
        {
            OnTravelsChecked(responseType, responseData, responce);
        }, false);
    }

    /// <summary>
    /// The status text gets its first letter upper-cased to match the enum names. Enum.Parse throws
    /// on a name the enum lacks. The callback gets the trip's booking reward when the change claimed
    /// it, else null, also on failure.
    /// </summary>
    void OnStatusChanged(BackendManager.ResponseType responseType, object responseData, FlightRewardDelegate responce)
    {
        if (responseType != BackendManager.ResponseType.Success || responseData == null)
        {
            Jets.LogError("OnStatusChanged ERROR : " + responseType + "\n" + responseData);
            if (responce != null)
            {
                responce(null);
            }
            return;
        }

        JObject jObj = (JObject)responseData;
        string hash = string.Empty;
        if (jObj["hash"] != null)
        {
            hash = jObj["hash"].ToString();
        }

        FlightDataStatus newStatus = FlightDataStatus.Unknown;
        if (jObj["status"] != null)
        {
            string travelStatus = jObj["status"].ToString();
            if (!string.IsNullOrEmpty(travelStatus))
            {
                travelStatus = travelStatus.ToUpper().Substring(0, 1) + travelStatus.Substring(1, travelStatus.Length - 1);
                newStatus = (FlightDataStatus)(int)Enum.Parse(typeof(FlightDataStatus), travelStatus);
            }
        }
        // No list entry changes when no trip matches the returned hash, including when the
        // response has no hash.
        FlightData ft = flightData.Find(
            delegate(FlightData item)
            {
                return item.hash == hash;
            });

        // A response without "status" sets the trip to Unknown.
        if (ft != null)
        {
            ft.status = newStatus;
        }

        // The trip's own booking reward is returned, not reward data from the response; the
        // response's "user" object only updates the inventory.
        FlightRewardData claimedReward = null;
        if (jObj["claimed_travel"] != null)
        {
			if (ft != null)
			{
				claimedReward = ft.bookingReward;
			}
			JObject rewards = (JObject)jObj["claimed_travel"];
			if (rewards["user"] !=null)
			{
				JObject user = (JObject)rewards["user"];
				userDataManager.inventoryController.ParseResponse(user);
			}
		}

        if (responce != null)
        {
            responce(claimedReward);
        }
    }

    void OnRewardClaimed(BackendManager.ResponseType responseType, object responseData)
    {
        // Apart from logging, a failure leaves no trace; there is no callback.
        if (responseType != BackendManager.ResponseType.Success || responseData == null)
        {
            Jets.LogError("OnRewardClaimed ERROR : " + responseType + "\n" + responseData);
            return;
        }

        JObject jObj = (JObject)responseData;
      
        if (jObj["message"] != null)
        {
            Jets.Log("OnRewardClaimed: " + jObj["message"]);
        }

        if (jObj["user"] != null)
        {
           JObject user = (JObject)jObj["user"];
           userDataManager.inventoryController.ParseResponse(user);
        }  
    }

    void OnTravelsChecked(BackendManager.ResponseType responseType, object responseData, FlightDataDelegate callback)
    {
        // On failure the previously loaded list stays in place and is handed back.
        if (responseType != BackendManager.ResponseType.Success)
        {
            Jets.LogError("OnTravelsChecked ERROR : " + responseType + "\n" + responseData);
            if (callback != null)
            {
                callback(flightData);
            }
            return;
        }
        flightData = ParseFlightDataJSon(responseData);
        if (callback != null)
        {
            callback(flightData);
        }
    }

    /// <summary>
    /// Expects a JSON array with one object per trip. Each trip is added to the result before its
    /// fields are read, so a key that throws during parsing stops the whole parse.
    /// </summary>
    List<FlightData> ParseFlightDataJSon(object responseData)
    {
        Jets.Log(responseData.ToString());
        List<FlightData> newflightData = new List<FlightData>();
        JArray jarray = (JArray)responseData;
        Jets.Log("ParseFlightDataJSon: " + jarray.Count);
        for (int i = 0; i < jarray.Count; i++)
        {
            JObject jobj = (JObject)jarray[i];

            FlightData item = new FlightData();
            newflightData.Add(item);

            if (jobj["id"] != null)
            {
                // On a failed parse TryParse writes 0, so the field then holds 0, not -1; the same
                // holds for every TryParse below.
                int.TryParse(jobj["id"].ToString(), out item.id);
            }

            if (jobj["hash"] != null)
            {
                item.hash = jobj["hash"].ToString();
            }

            if (jobj["user_id"] != null)
            {
                int.TryParse(jobj["user_id"].ToString(), out item.userId);
            }

            if (jobj["status"] != null)
            {

                string travelStatus = jobj["status"].ToString();
                if (!string.IsNullOrEmpty(travelStatus))
                {
                    // The first character is upper-cased and the rest kept, so "xyz" becomes "Xyz"
                    // before the case-sensitive Enum.Parse.
                    travelStatus = travelStatus.ToUpper().Substring(0, 1) + travelStatus.Substring(1, travelStatus.Length - 1);
                    item.status = (FlightDataStatus)(int)Enum.Parse(typeof(FlightDataStatus), travelStatus);
                }
            }

            if (jobj["departure_code"] != null)
            {
                item.departureCode = jobj["departure_code"].ToString();
            }

            if (jobj["departure_full"] != null)
            {
                item.departureFull = jobj["departure_full"].ToString();
            }

            if (jobj["destination_code"] != null)
            {
                item.destinationCode = jobj["destination_code"].ToString();
            }

            if (jobj["destination_full"] != null)
            {
                item.destinationFull = jobj["destination_full"].ToString();
            }

            if (jobj["title"] != null)
            {
                item.title = jobj["title"].ToString();
            }

            if (jobj["travel_date"] != null)
            {
                item.travelDate = jobj["travel_date"].ToString();
            }

            if (jobj["travel_time"] != null)
            {
                item.travelTime = jobj["travel_time"].ToString();
            }

            if (jobj["timestamp"] != null)
            {
                long.TryParse(jobj["timestamp"].ToString(), out item.timestamp);
            }

            if (jobj["seconds_from_now"] != null)
            {
                long.TryParse(jobj["seconds_from_now"].ToString(), out item.secondsFromNow);
                if (item.secondsFromNow > 0)
                {
                    item.travelDateTime = DateTime.UtcNow + TimeSpan.FromSeconds(item.secondsFromNow);
                }
                else
                {
                    Jets.LogError("ParseFlightDataJSon => secondsFromNow < 0");
                }
            }

            if (jobj["is_today"] != null)
            {
                bool.TryParse(jobj["is_today"].ToString(), out item.isToday);
            }

            // Both reward objects always exist, even with no reward keys, so callers can read them
            // without null checks.
            item.bookingReward = new FlightRewardData();
            item.checkinReward = new FlightRewardData();

            // Booking reward values come from the "t_" keys and check-in reward values from the
            // "b_" keys.
            if (jobj["travel_reward_id"] != null)
            {
                // Unlike the other reward fields this uses int.Parse, which throws on a
                // non-numeric value.
                item.bookingReward.reward_id = int.Parse(jobj["travel_reward_id"].ToString());
            }

            if (jobj["t_coins"] != null)
            {
                int.TryParse(jobj["t_coins"].ToString(), out item.bookingReward.coins);
            }

            if (jobj["t_diamonds"] != null)
            {
                int.TryParse(jobj["t_diamonds"].ToString(), out item.bookingReward.diamonds);
            }

            if (jobj["t_offer_id"] != null)
            {
                int.TryParse(jobj["t_offer_id"].ToString(), out item.bookingReward.offerId);
            }

            if (jobj["beacon_reward_id"] != null)
            {
                int.TryParse(jobj["beacon_reward_id"].ToString(), out item.checkinReward.reward_id);
            }

            if (jobj["b_coins"] != null)
            {
                int.TryParse(jobj["b_coins"].ToString(), out item.checkinReward.coins);
            }

            if (jobj["b_diamonds"] != null)
            {
                int.TryParse(jobj["b_diamonds"].ToString(), out item.checkinReward.diamonds);
            }

            if (jobj["b_offer_id"] != null)
            {
                int.TryParse(jobj["b_offer_id"].ToString(), out item.checkinReward.offerId);
            }

            // Each zone entry is stored as its JSON token text.
            if (jobj["zones"] != null)
            {
                JArray jZones = (JArray)jobj["zones"];
                int count = jZones.Count;
                item.zones = new string[count];
                for (int j = 0; j < count; j++)
                {
                    item.zones[j] = jZones[j].ToString();
                }
            }

        }
        return newflightData;
    }
}
