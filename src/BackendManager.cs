using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game's client of its server. Each request is a call (a dictionary holding the call name and its fields) posted as the
/// form field "data" to the backend url + call name, encrypted when BackendInfo.useEncryption says so. The reply, the envelope
/// {response_type, versions_state, response_data}, reaches the callback on a later frame with response_data as JObject or
/// JArray. A failed or unreadable reply goes to OnFailedResponseReceived instead, with the call so that DirectCall can send it
/// again; a reply naming another versions state than Valid goes to OnServerStatusInvalid.
/// </summary>
public class BackendManager : BaseManager
{
    public enum ResponseType
    {
        Success,
        Succes = Success,
        SUCCESS = Success,
        Ok = Success,
        Data,
        Error
    }

    public enum VersionsState
    {
        Valid,
        Outdated,
        Maintenance
    }

    public delegate void RequestResponseDelegate(ResponseType responseType, object responseData);

    public event Action OnInputLock;
    public event Action OnInputUnlock;
    public event Action<RequestResponseDelegate, Dictionary<string, object>> OnFailedResponseReceived;
    public event Action<VersionsState> OnServerStatusInvalid;

    // The logged-in user's hash from the last LoginUser reply; every later call names its user with it.
    private string userHash;

    public override void Pause()
    {
    }

    public override void Resume()
    {
    }

    public override void Shutdown()
    {
    }

    public void GetGlobalGameplaySettings(string version, RequestResponseDelegate callback)
    {
        Dictionary<string, object> call = NewCall("GetGlobalGameplaySettings");
        call["app_version"] = version;
        Send(call, callback, false);
    }

    /// <summary>
    /// Signs in the user of a sign-in id, or the guest of a device when gigyaId is empty; the reply is the user's data as
    /// GetUserData gives it, and its hash names the user of every later call.
    /// </summary>
    public void LoginUser(string deviceId, string gigyaId, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("LoginUser");
        call["device_id"] = deviceId;
        call["gigya_id"] = gigyaId;
        Send(call, callback, lockInput);
    }

    public void GetUserData(RequestResponseDelegate callback, bool lockInput)
    {
        Send(NewCall("GetUserData"), callback, lockInput);
    }

    public void ClearProgression(RequestResponseDelegate callback, bool lockInput)
    {
        Send(NewCall("ClearProgression"), callback, lockInput);
    }

    public void BuyOffer(int offerId, bool withDiamonds, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("BuyOffer");
        call["offer_id"] = offerId;
        call["with_diamonds"] = withDiamonds;
        Send(call, callback, lockInput);
    }

    public void GrantDiamonds(int amount, string receipt, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("GrantDiamonds");
        call["amount"] = amount;
        call["receipt"] = receipt;
        Send(call, callback, lockInput);
    }

    public void AddFlightToBackend(string userId, string city, int hoursFromNow, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("AddFlightToBackend");
        call["user_hash"] = userId;
        call["city"] = city;
        call["hours_from_now"] = hoursFromNow;
        Send(call, callback, lockInput);
    }

    public void CheckTravels(RequestResponseDelegate callback, bool lockInput)
    {
        Send(NewCall("CheckTravels"), callback, lockInput);
    }

    public void ChangeTravelState(string travelHash, string state, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("ChangeTravelState");
        call["hash"] = travelHash;
        call["state"] = state;
        Send(call, callback, lockInput);
    }

    public void ClaimCheckinReward(string travelHash, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("ClaimCheckinReward");
        call["hash"] = travelHash;
        Send(call, callback, lockInput);
    }

    public void GetAllHighscores(CityType city, MissionType mission, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("GetAllHighscores");
        call["city_id"] = (int)city;
        call["mission_id"] = (int)mission;
        Send(call, callback, lockInput);
    }

    /// <summary>
    /// Saves a played game: the challenger's game opens a challenge to the chosen opponent, a game against an opponent's
    /// session settles that session's challenge.
    /// </summary>
    public void SaveSession(UserMenuChoices choices, GameSessionData session, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("SaveSession");
        call["city_id"] = (int)choices.cityType;
        call["mission_id"] = (int)session.missionType;
        call["score"] = session.missionCurrentScore;
        call["stamps"] = session.stampsCollected;
        call["wings"] = session.wingsCollected;
        call["powerup_id"] = (int)session.powerupType;
        call["ghost_data"] = session.ghostData;
        call["is_challenger"] = choices.isChallenger;
        call["challenged_gigya_id"] = choices.isChallenger ? choices.opponentGigyaID : "";
        call["challenge_id"] = !choices.isChallenger && choices.opponentGameSession != null ? choices.opponentGameSession.challengeID : -1;
        Send(call, callback, lockInput);
    }

    public void SetChallengeMessage(int challengeId, string message, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("SetChallengeMessage");
        call["challenge_id"] = challengeId;
        call["message"] = message;
        Send(call, callback, lockInput);
    }

    public void RetreiveChallenges(RequestResponseDelegate callback, bool lockInput)
    {
        Send(NewCall("RetreiveChallenges"), callback, lockInput);
    }

    public void DeclineChallenge(int challengeId, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("DeclineChallenge");
        call["challenge_id"] = challengeId;
        Send(call, null, lockInput);
    }

    public void RetrieveGhostById(string ghostId, RequestResponseDelegate callback)
    {
        Dictionary<string, object> call = NewCall("RetrieveGhostById");
        call["ghost_id"] = ghostId;
        Send(call, callback, false);
    }

    public void CheckMessages(RequestResponseDelegate callback, bool lockInput)
    {
        Send(NewCall("CheckMessages"), callback, lockInput);
    }

    public void GetMessages(RequestResponseDelegate callback, bool lockInput)
    {
        Send(NewCall("GetMessages"), callback, lockInput);
    }

    public void SendMessages(string title, string message, string receiverId, string actionTag, string iconTag, RequestResponseDelegate callback, bool lockInput)
    {
        Dictionary<string, object> call = NewCall("SendMessages");
        call["title"] = title;
        call["message"] = message;
        call["receiver_id"] = receiverId;
        call["action_tag"] = actionTag;
        call["icon_tag"] = iconTag;
        Send(call, callback, lockInput);
    }

    /// <summary>
    /// Sends a call again as it was first made (LockInputGuiState's retry), with input locked until its reply.
    /// </summary>
    public void DirectCall(Dictionary<string, object> call, RequestResponseDelegate callback)
    {
        Send(call, callback, true);
    }

    private Dictionary<string, object> NewCall(string name)
    {
        Dictionary<string, object> call = new Dictionary<string, object>();
        call["call"] = name;
        call["app_version"] = ApplicationGlobals.ApplicationVersion;
        call["user_hash"] = userHash;
        return call;
    }

    private void Send(Dictionary<string, object> call, RequestResponseDelegate callback, bool lockInput)
    {
        if (lockInput && OnInputLock != null)
        {
            OnInputLock();
        }
        StartCoroutine(Request(call, callback, lockInput));
    }

    private IEnumerator Request(Dictionary<string, object> call, RequestResponseDelegate callback, bool lockInput)
    {
        string json = JsonConvert.SerializeObject(call);
        WWWForm form = new WWWForm();
        form.AddField("data", ApplicationGlobals.BackendInfo.useEncryption ? EncryptData(json) : json);
        string url = ApplicationGlobals.BackendInfo.usingProductionUrl ? ApplicationGlobals.BackendInfo.productionUrl : ApplicationGlobals.BackendInfo.developmentUrl;
        WWW www = new WWW(url + call["call"], form);
        yield return www;

        if (lockInput && OnInputUnlock != null)
        {
            OnInputUnlock();
        }

        ResponseType responseType = ResponseType.Error;
        VersionsState versionsState = VersionsState.Valid;
        JContainer responseData = null;
        bool readable = false;
        if (!string.IsNullOrEmpty(www.error))
        {
            Jets.LogError("Backend call " + call["call"] + " failed: " + www.error);
        }
        else
        {
            try
            {
                JObject reply = JObject.Parse(ApplicationGlobals.BackendInfo.useEncryption ? DecryptData(www.text) : www.text);
                versionsState = (VersionsState)Enum.Parse(typeof(VersionsState), (string)reply["versions_state"]);
                responseType = (ResponseType)Enum.Parse(typeof(ResponseType), (string)reply["response_type"]);
                responseData = reply["response_data"] as JContainer;
                readable = true;
            }
            catch (Exception e)
            {
                Jets.LogError("Backend call " + call["call"] + " got an unreadable reply: " + e.Message);
            }
        }

        if (!readable)
        {
            if (OnFailedResponseReceived != null)
            {
                OnFailedResponseReceived(callback, call);
            }
        }
        else if (versionsState != VersionsState.Valid)
        {
            if (OnServerStatusInvalid != null)
            {
                OnServerStatusInvalid(versionsState);
            }
        }
        else
        {
            if ((string)call["call"] == "LoginUser" && responseType == ResponseType.Success)
            {
                userHash = (string)responseData["hash"];
            }
            if (callback != null)
            {
                callback(responseType, responseData);
            }
        }
    }

    /// <summary>
    /// The backend's cipher with its key; null when the text cannot be encrypted or decrypted.
    /// </summary>
    public static string EncryptData(string data)
    {
        return SerializeAndEncryptHelper.EncryptData(data, ApplicationGlobals.BackendInfo.encryptionKey);
    }

    public static string DecryptData(string data)
    {
        return SerializeAndEncryptHelper.DecryptData(data, ApplicationGlobals.BackendInfo.encryptionKey);
    }
}
