using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The signed-in user and the per-user controllers. The user's data comes from the backend's
/// LoginUser: as the Gigya user once signed in, else as the guest of this device, whose id is kept
/// in PlayerPrefs. Without that data the login screen gets UNABLE_TO_RECEIVE_USERDATA and offers
/// offline mode.
/// </summary>
public class UserDataManager : BaseManager
{
    private const string deviceIdKey = "deviceId";
    private const string loginProviders = "facebook,googleplus,twitter";

    public static bool OfflineModusEnabled { get; private set; }

    public readonly int UNABLE_TO_RECEIVE_USERDATA = 1;

    public UserData currentUser;
    public UserMenuChoices menuChoices;
    public bool receivedUserData;
    public bool debugPowerupsFree;

    public FlightDataController flightController;
    public FriendInviteController friendInviteController;
    public HighscoreController highScoreController;
    public ExperienceController xpController;
    public InventoryController inventoryController;

    public event Action OnUserDataReceived;
    public event Action<bool> OfflineModeListener;

    private BackendManager backend;
    private GigyaCommunicator gigya;

    public override void Startup(ManagersSystem managerSystem)
    {
        base.Startup(managerSystem);
        OfflineModusEnabled = false;

        backend = managerSystem.Get<BackendManager>();
        gigya = managerSystem.Get<GigyaCommunicator>();
        backend.OnFailedResponseReceived += OnFailedResponse;

        flightController = new FlightDataController(this, backend);
        friendInviteController = new FriendInviteController();
        highScoreController = new HighscoreController(this, backend);
        xpController = new ExperienceController(this, backend);
        inventoryController = new InventoryController(backend);
    }

    public override void Pause()
    {
    }

    public override void Resume()
    {
    }

    public override void Shutdown()
    {
        backend.OnFailedResponseReceived -= OnFailedResponse;
    }

    /// <summary>
    /// Signs in to Gigya with the session it kept; the user's data is then requested as that user,
    /// or as the guest when there is none.
    /// </summary>
    public void AutoLoginUser(GigyaUserCallback callback)
    {
        gigya.AutoLogin(delegate (bool succesfull, string statusCode, GigyaUser user, GigyaLoginPlatform platform)
        {
            OnGigyaLogin(succesfull, statusCode, user, platform, callback, true);
        });
    }

    public void LoginUserToGigya(string header, GigyaUserCallback callback = null)
    {
        gigya.Login(loginProviders, header, delegate (bool succesfull, string statusCode, GigyaUser user, GigyaLoginPlatform platform)
        {
            OnGigyaLogin(succesfull, statusCode, user, platform, callback, false);
        });
    }

    void OnGigyaLogin(bool succesfull, string statusCode, GigyaUser user, GigyaLoginPlatform platform, GigyaUserCallback callback, bool loginAsGuestOnFailure)
    {
        if (succesfull || loginAsGuestOnFailure)
        {
            RetryUserLogin();
        }
        if (callback != null)
        {
            callback(succesfull, statusCode, user, platform);
        }
    }

    /// <summary>
    /// Asks the backend for the user's data again, as the Gigya user when signed in.
    /// </summary>
    public void RetryUserLogin()
    {
        string gigyaId = gigya.IsLoggedIn && gigya.User != null ? gigya.User.UID : string.Empty;
        backend.LoginUser(GetDeviceId(), gigyaId, OnUserDataResponse, false);
    }

    string GetDeviceId()
    {
        if (!PlayerPrefs.HasKey(deviceIdKey))
        {
            PlayerPrefs.SetString(deviceIdKey, Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(deviceIdKey);
    }

    void OnUserDataResponse(BackendManager.ResponseType responseType, object responseData)
    {
        JObject userData = responseData as JObject;
        if (responseType != BackendManager.ResponseType.Success || userData == null)
        {
            Jets.LogError("User data not received: " + responseType + "\n" + responseData);
            OnUserDataFailed();
            return;
        }

        currentUser = new UserData();
        currentUser.localUserId = (string)userData["hash"];
        currentUser.gigyaId = (string)userData["gigya_id"];
        inventoryController.ParseResponse(userData);
        receivedUserData = true;

        if (OnUserDataReceived != null)
        {
            OnUserDataReceived();
        }
    }

    void OnFailedResponse(BackendManager.RequestResponseDelegate callback, Dictionary<string, object> call)
    {
        if ((string)call["call"] == "LoginUser")
        {
            OnUserDataFailed();
        }
    }

    /// <summary>
    /// Without any user data yet, the login screen is told so and offers offline mode; during
    /// start-up, once EntryState has moved on to it.
    /// </summary>
    void OnUserDataFailed()
    {
        if (!receivedUserData)
        {
            StartCoroutine(TellLoginStateNoUserData());
        }
    }

    IEnumerator TellLoginStateNoUserData()
    {
        StateManager stateManager = ManagerSystem.Get<StateManager>();
        while (stateManager.State != null && stateManager.State.CurrentChild is EntryState)
        {
            yield return null;
        }
        if (!receivedUserData)
        {
            stateManager.SetStateWithData<LoginState>(UNABLE_TO_RECEIVE_USERDATA);
        }
    }

    public void GetFriendsFromGigya(GigyaFriendsCallback callback)
    {
        gigya.GetFriends(callback);
    }

    /// <summary>
    /// Returns false when offline mode was on already.
    /// </summary>
    public bool GoToOfflineMode()
    {
        if (OfflineModusEnabled)
        {
            return false;
        }
        SetOfflineMode(true);
        return true;
    }

    public void DisableOfflineMode()
    {
        SetOfflineMode(false);
    }

    void SetOfflineMode(bool enabled)
    {
        OfflineModusEnabled = enabled;
        if (OfflineModeListener != null)
        {
            OfflineModeListener(enabled);
        }
    }

    /// <summary>
    /// Saves the game that GameSessionDataController collected; the reply carries the new inventory,
    /// the mission's experience, the wings of each level gained and the challenge id. Offline nothing
    /// is sent and nothing is credited.
    /// </summary>
    public void SaveSessionDataToDatabase(Action<bool, int, int[], string> callback)
    {
        if (OfflineModusEnabled)
        {
            callback(true, -1, new int[0], string.Empty);
            return;
        }
        GameSessionData session = GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession;
        backend.SaveSession(menuChoices, session, delegate (BackendManager.ResponseType responseType, object responseData)
        {
            OnSessionSaved(responseType, responseData, callback);
        }, false);
    }

    void OnSessionSaved(BackendManager.ResponseType responseType, object responseData, Action<bool, int, int[], string> callback)
    {
        JObject reply = responseData as JObject;
        if (responseType != BackendManager.ResponseType.Success || reply == null)
        {
            callback(false, -1, new int[0], reply != null ? (string)reply["error"] : responseType.ToString());
            return;
        }
        inventoryController.ParseResponse(reply);
        xpController.ParseGhostResponse(reply);
        callback(true, (int)reply["challenge_id"], xpController.GetWingsFromGhostResponse(reply), string.Empty);
    }

    public void SetMessageToChallenge(int challengeId, string message)
    {
        backend.SetChallengeMessage(challengeId, message, delegate (BackendManager.ResponseType responseType, object responseData)
        {
            if (responseType != BackendManager.ResponseType.Success)
            {
                Jets.LogError("SetMessageToChallenge " + challengeId + " failed: " + responseData);
            }
        }, false);
    }

    /// <summary>
    /// Clears the user's progress on the server and the invites kept on this device.
    /// </summary>
    public void ClearUserProgression()
    {
        friendInviteController.ClearFriendsId();
        backend.ClearProgression(OnUserDataResponse, true);
    }

    public void DebugToggleUnlockMissions()
    {
        xpController.unlockMissions = !xpController.unlockMissions;
    }

    public void DebugToggleUnlockPowerups()
    {
        debugPowerupsFree = !debugPowerupsFree;
    }
}
