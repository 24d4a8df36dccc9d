using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Requests of the same GigyaCallType share one pending entry. The first request makes the native
/// call and later ones only add their callback. One result or timeout then fires them all and
/// removes the entry.
/// </summary>
public class GigyaCommunicator : BaseManager
{
	public const string STATUS_OK = "OK";
	/// <summary>
	/// Error statuses follow "code,title,message" and reach the callbacks as their status string.
	/// </summary>
	public const string NOT_LOGGED_IN = "1,User not logged in,User must login before this opperation";
	public const string TIME_OUT = "504001,Timeout,Local time out";
	public const string NO_INTERNET_CONNECTION = "2,No Connection,Unable to connect to internet";

	public GigyaUser User{ get; private set;}
	public List<GigyaUser> Friends{ get; private set;}
	public GigyaLoginPlatform LoginPlatform { get; private set;}
	public bool IsLoggedIn{ get; private set;}

	private bool IsInitWithKey = false;
	
	/// <summary>
	/// Measured in seconds of Time.time, which is scaled game time. While FreezeTime holds
	/// timeScale at 0, pending calls do not age.
	/// </summary>
	private float timeoutTime = 10.0f;
	private List<GigyaObject> PendingCalls;
	
	private BaseBinding bindingClass;
	
	public InternetConnectivityChecker internetChecker;
	public PictureUrlLoader pictureLoader;

	public override void Startup( ManagersSystem managerSystem ) 
	{
		base.Startup( managerSystem );
		// Must exist before the first Update and before any request, since both read it.
		PendingCalls = new List<GigyaObject>();
		IsInitWithKey = false;
		LoginPlatform = GigyaLoginPlatform.None;

		name = typeof(GigyaCommunicator).ToString();
		internetChecker = new InternetConnectivityChecker(this);
		pictureLoader = new PictureUrlLoader(this);
		pictureLoader.onPictureLoaded += onProfilePictureLoaded;
		bindingClass = new AndroidBinding();
		
		// Runs after bindingClass is created. It sets IsInitWithKey, which every public request
		// checks first; without it they only log a warning and never call back.
		InitWithKey("YOUR_GIGYA_API_KEY");
	}
	public override void Pause()
	{
		
	}
	public override void Resume()
	{
		
	}
	public override void Shutdown()
	{
		
	}

	/// <summary>
	/// Losing focus during a login attempt freezes time and regaining it unfreezes it, so the
	/// login's time-out still runs. OnLoginSuccess and OnLoginFailed also set timeScale back to 1.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if(!focusStatus)
			FreezeTime();
		else if(IsAttemptingToLogin)
			UnFreezeTime();
	}

	private void FreezeTime()
	{
		if(IsAttemptingToLogin)
		{
			Time.timeScale = 0;
		}
	}

	private void UnFreezeTime()
	{
		Time.timeScale = 1;
	}

	private void CheckConnectionOverTime()
	{
		internetChecker.CheckConnectionOverTime();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		float currentTime = Time.time;
		
		int cnt =  PendingCalls.Count;
		// Walks backwards because HandleTimeOut removes the entry from PendingCalls, which would
		// shift later indices in a forward loop.
		while(--cnt >= 0)
		{
			GigyaObject obj = PendingCalls[cnt];
			
			float duration = currentTime - obj.creationTimeStamp;
			
			// Strictly greater: an entry created at Time.time 3.0 times out on the first frame
			// after 13.0.
			if(duration > timeoutTime)
			{
				HandleTimeOut(obj);
			}
		}
		
	}
	
	#region public functions
	
	/// <summary>
	/// Initiating the GigyaCommunicator with a key for authentication. This must be called before attemtping to do anything else apart from changing the target of the GameObject
	/// </summary>
	/// <param string="key">The key we recieved from gigya for their system</param>
	public void InitWithKey(string key)
	{
		IsInitWithKey = true;
		bindingClass._gigyaInit(key);
	}
	
	/// <summary>
	/// The function the app uses to retrieve saved user information. 
	/// </summary>
	/// <param name="callback">The callback is called when then function completes. If AutoLogin is called again while the first loign attempt is waiting for a response from gigya all subsequent calls will be added to the callback list. In other words multiple object can use this one call to make sure they are logged in.</param>
	public void AutoLogin(GigyaUserCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call AutoLogin before gigya init");
			return;
		}
		
		// The offline and already-logged-in cases answer at once and queue nothing.
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION, null, GigyaLoginPlatform.None);
			return;
		}
		
		if(IsLoggedIn)
		{
			if(callback != null)
				callback(true, STATUS_OK, User, LoginPlatform);
			return;
		}

		// AddToCallbackList returns false only when it opened a new Login entry, so the native
		// auto-login runs once. AutoLogin and Login share the Login type, so whichever comes
		// second only waits on the first one's result.
		if(!AddToCallbackList(GigyaCallType.Login, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaAutoLogin();
	}

	private bool IsAttemptingToLogin = false;
	
	/// <summary>
	/// The function that lets the user create a new login.
	/// </summary>
	/// <param name="loginProviders">If you want to limit what login platforms the user should be able to user. Feed this string a provider like "facebook" multiple values can be seprated by commas (dont use spaces)</param>
	/// <param name="callback">The callback is called when then function completes. If AutoLogin is called again while the first loign attempt is waiting for a response from gigya all subsequent calls will be added to the callback list. In other words multiple object can use this one call to make sure they are logged in.</param>
	public void Login(string loginProviders, string loginTitle, GigyaUserCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call Login before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION, null, GigyaLoginPlatform.None);
			return;
		}
		
		if(IsLoggedIn)
		{
			if(callback != null)
				callback(true, STATUS_OK, User, LoginPlatform);
			return;
		}

		// Set before queuing so losing focus while the provider dialog is open freezes time. It
		// is set even when this request only joins a pending login.
		IsAttemptingToLogin = true;
		if(!AddToCallbackList(GigyaCallType.Login, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaLogin(loginProviders, loginTitle);
	}
	
	/// <summary>
	/// Sign out of the current session. The USer will have to manually log in next time instead of relying on AutoLogin. Will also clear any user and friendslist data in GigyaCommunicator
	/// </summary>
	/// <param name="callback">The callback is called when then function completes.  If Logout is called again while the first attempt is waiting for a response from gigya all subsequent calls will be added to the callback list. In other words multiple object can use this one call to make sure they are logged in.</param>
	public void Logout(GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call Logout before gigya init");
			return;
		}
		
		// Unlike the other requests there is no connectivity check.
		if(!IsLoggedIn)
		{
			//Not properly initialized with AutoLogin/Login
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		if(!AddToCallbackList(GigyaCallType.Logout, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaLogout();
	}
	
	
	/// <summary>
	/// Get the friends list from gigya server.
	/// </summary>
	/// <param name="callback">The callback is called when then function completes.If GetFriends is called again while the first attempt is waiting for a response from gigya all subsequent calls will be added to the callback list. In other words multiple object can use this one call to make sure they are logged in.</param>
	public void GetFriends(GigyaFriendsCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call GetFriends before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION, null);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN, null);
			return;
		}
		
		// Friends stays cached after the first success until logout. Later calls answer from
		// memory without asking the server.
		if(Friends != null)
		{
			if(callback != null)
				callback(true, STATUS_OK, Friends);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.GetFriends, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaGetFriends();
	}
	
	/// <summary>
	/// Called to fetch a between the current user and their friends. The data can be sorted and filtered from the GigyaScoringUser class
	/// </summary>
	/// <param name="numberOfEntries">Total number of users that should be retrived.</param>
	/// <param name="numberOfFriends">Number of friends that sorounds the current user in the highscore list. There is no garantie that the users have below the player all of the friends will be displayed below the player.</param>
	/// <param name="includeSelf">Should the selfs score be included in the request. Is nessesary for the app to know what your own ranking is</param>
	/// <param name="callback">The callback is called when then function completes.If GetHighScore is called again while the first attempt is waiting for a response from gigya all subsequent calls will be added to the callback list. In other words multiple object can use this one call to make sure they are logged in.</param>
	public void GetHighScore(int numberOfEntries, int numberOfFriends, bool includeSelf, GigyaScoreCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call GetHighScore before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION, null);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN, null);
			return;
		}
		
		// High scores are never cached; each completed request asks the server again.
		if(!AddToCallbackList(GigyaCallType.GetHighScore, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaGetHighscores(numberOfEntries, numberOfFriends, includeSelf);
	}
	
	/// <summary>
	/// Call this to save data to Gigya FileStorage. 
	/// </summary>
	/// <param name="oid">usually a part of the URL to where the data will be saved. see Gigya FileStorage for more info</param>
	/// <param name="dataType">usually a part of the URL to where the data will be saved. see Gigya FileStorage for more info</param>
	/// <param name="fieldName">usually a part of the URL to where the data will be saved. see Gigya FileStorage for more info</param>
	/// <param name="saveData">The data to be saved to filestorage. Has to be a string. The code will not try and convert anything</param>
	/// <param name="callback">The callback is called when then function completes.If Save is called again while the first attempt is waiting for a response from gigya all subsequent calls will be added to the callback list. In other words multiple object can use this one call to make sure they are logged in.</param>
	public void Save(string oid, string dataType, string fieldName, string saveData, GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call Save before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.Save, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaSave(oid, dataType, fieldName, saveData);
	}
	
	/// <summary>
	/// Call this to retrieve data to Gigya FileStorage. 
	/// </summary>
	/// <param name="oid">usually a part of the URL to where the data will be saved. see Gigya FileStorage for more info</param>
	/// <param name="dataType">usually a part of the URL to where the data will be saved. see Gigya FileStorage for more info</param>
	/// <param name="fieldName">usually a part of the URL to where the data will be saved. see Gigya FileStorage for more info</param>
	/// <param name="callback">The callback is called when then function completes. The third parameter will contain the data saved to Gigya</param>
	public void Load(string oid, string dataType, string fieldName, GigyaStringCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call Load before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION, string.Empty);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN, string.Empty);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.Load, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaLoad(oid, dataType, fieldName);
	}
	
	/// <summary>
	/// Tells gigya if the player wants to have their data saved or not.
	/// </summary>
	/// <param name="optInEnabled">True of False as bool</param>
	/// <param name="callback">The callback is called when then function completes.</param>
	public void SetOptIn(bool optInEnabled, GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call SetOptIn before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.SetOptIn, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaSetOptIn(optInEnabled);
	}
	
	/// <summary>
	/// Fairly self explanitory, should set your uid. the UID will also be changed for the User. This function can not be called while not logged in.
	/// </summary>
	/// <param name="newUid">the new user id to use.</param>
	public void SetUid(string newUid)
	{
		// There is no init or connectivity check and no pending entry. The local User changes
		// first, and no result or timeout ever reports back.
		if(!IsLoggedIn)
			return;
		
		if(User != null)
		{
			User.UID = newUid;
			User.IsSiteUID = true;
		}
		
		bindingClass._gigyaSetUid(newUid);
	}
	
	/// <summary>
	/// Notify an history item on gigya's server
	/// </summary>
	/// <param name="actionName">the name of the history tag you want to notify Gigya about.</param>
	/// <param name="callback">The callback is called when complete.</param>
	public void NotifyAction(string actionName, GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call NotifyAction before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.NotifyAction, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaNotifyAction(actionName);
	}
	
	/// <summary>
	/// Postes a new story to the players wall and also to gigya
	/// </summary>
	/// <param name="title">The title of the post.</param>
	/// <param name="description">The beginning of a longer description</param>
	/// <param name="userMessage">the longer description</param>
	/// <param name="subtitle">small summary subtitle</param>
	/// <param name="linkback">a url that will be opened in a new browser window when the player hits the story</param>
	/// <param name="actionLink">the action name so that gigya can add this to its history</param>
	/// <param name="mediaSrc">URL to the image that should be used</param>
	/// <param name="mediaHref">URL to where mediaSrc can be found as a href tag with a background image of the cover</param>
	/// <param name="mediaType">media type of the media Src, often image/jpg</param>
	/// <param name="callback">The callback is called when complete.</param>
	public void WallPost(string title, string description, string userMessage, string subtitle, string linkback, string actionLink, string mediaSrc, string mediaHref, string mediaType, GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call WallPost before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.MakeWallPost, callback, GetOriginHashCode(callback)))
			bindingClass._gigyaWallPost(title, description, userMessage, subtitle, linkback, actionLink, mediaSrc, mediaHref, mediaType);
	}
	
	/// <summary>
	/// Posts a story on facebook a story to one or more of the current users friends. 
	/// </summary>
	/// <param name="message">The description of the game request. Which will be shown as a status message for the user till the reciever accepts the request</param>
	/// <param name="receiverId">The gigya ids to which the request should be sent. Can be a single id or mupltiple id's seprated by a ,</param>
	/// <param name="objectId">The action link to which gigya should create a history item for in your stream as well as on the users facebook wall. </param>
	/// <param name="callback">The callback is called when complete.</param>
	public void FacebookGameRequest(string message, string receiverId, string objectId, GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call SocialRequest before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		
		if(!AddToCallbackList(GigyaCallType.FacebookGameRequest, callback, GetOriginHashCode(callback)))
			bindingClass._facebookGameRequest(message, receiverId, objectId);
	}
	
	/// <summary>
	/// Opens the facebook invite dialog.
	/// </summary>
	/// <param name="message">The text message in the invite dialog</param>
	/// <param name="title">The topic of the dialog</param>
	/// <param name="objectId">The action link to which gigya should create a history item for in your stream as well as on the users facebook wall. </param>
	/// <param name="callback">The callback is called when complete.</param>
	public void FacebookGameInvite(string message, string title, string objectId, GigyaCallback callback = null)
	{
		if(!IsInitWithKey)
		{
			Jets.LogWarning("Unable to call FacebookGameInvite before gigya init");
			return;
		}
		
		if(!InternetConnectivityChecker.InternetReachable)
		{
			if(callback != null)
				callback(false, NO_INTERNET_CONNECTION);
			return;
		}
		
		if(!IsLoggedIn)
		{
			if(callback != null)
				callback(false, NOT_LOGGED_IN);
			return;
		}
		
		// Invites are queued under FacebookGameRequest. An invite made while a request is pending,
		// or the reverse, only adds its callback and sends nothing. Both finish through
		// OnFacebookRequestSuccess/Failed.
		if(!AddToCallbackList(GigyaCallType.FacebookGameRequest, callback, GetOriginHashCode(callback)))
			bindingClass._facebookGameInvite(message,title, objectId);
	}



	/// <summary>
	/// Searches only the cached Friends by UID, not the player, and the first match wins. A miss
	/// returns the localized "FriendSelect_UnkownUser" text.
	/// </summary>
	public string GetUserNameById(string gigyaID)
	{
		if(Friends != null)
		{
			GigyaUser friend = Friends.Find(item => item.UID == gigyaID);
			if(friend != null)
			{
				return friend.NickName;
			}
			Jets.LogWarning("Unable to retreive user name by id: " + gigyaID);
			
		}else
		{
			Jets.LogWarning("trying to get a username by id before calling get friends");
		}

		return DictionaryManager.Instance.GetText("FriendSelect_UnkownUser", true);
	}

	public string GetFirstNameById(string gigyaID)
	{
		if(Friends != null)
		{
			GigyaUser friend = Friends.Find(item => item.UID == gigyaID);
			if(friend != null)
			{
				return friend.FirstName;
			}
			Jets.LogWarning("Unable to retreive user name by id: " + gigyaID);
			
		}else
		{
			Jets.LogWarning("trying to get a name by id before calling get friends");
		}
		
		return DictionaryManager.Instance.GetText("FriendSelect_UnkownUser", true);
	}

	/// <summary>
	/// A miss returns the literal "Unknown" here, not localized text.
	/// </summary>
	public string GetUserProviderIdByGigyaId(string gigyaID)
	{
		if(Friends != null)
		{
			GigyaUser friend = Friends.Find(item => item.UID == gigyaID);
			if(friend != null)
			{
				return friend.providerUID;
			}
			Jets.LogWarning("Unable to retreive provider id by id: " + gigyaID);
			
		}else
		{
			Jets.LogWarning("trying to get a provider id by id before calling get friends");
		}
		
		return "Unknown";
	}

	public void GetProfilePictureById(string gigyaID, PictureLoaded callback)
	{
		if(User != null && User.UID == gigyaID)
		{
			if(User.ProfilePicture == null)
			{
				pictureLoader.LoadPicture(User.ProfilePictureUrl, callback);
			}
			else
			{ 
				if(callback != null)
					callback(User.ProfilePicture); 
			}
		}
		
		if(Friends != null)
		{	
			GigyaUser friend = Friends.Find(item => item.UID == gigyaID);
			if(friend != null)
			{
				if(friend.ProfilePicture == null)
				{
					pictureLoader.LoadPicture(friend.ProfilePictureUrl, callback);
				}
				else
				{ 
					if(callback != null)
						callback(friend.ProfilePicture); 
				}
			}
			else
			{
				Jets.LogWarning("Unable to retreive user picture by id: " + gigyaID);
			}
		}
		else
		{
			Jets.LogWarning("trying to get a picture by id before calling get friends");
		}

	}
	#endregion
	
	#region Callbacks
	
	/// <summary>
	/// Stores the texture on the player when the URL matches and on the first friend with the same
	/// URL. It returns before touching friends when no player is set.
	/// </summary>
	private void onProfilePictureLoaded(Texture2D loadedPicture, string url)
	{
		if(User == null)
		   return;

		if(User.ProfilePictureUrl == url)
		{
			User.ProfilePicture = loadedPicture;
			
		}	
		
		if(Friends == null)
		   return;

		GigyaUser friend = Friends.Find(item => item.ProfilePictureUrl == url);
		if(friend != null)
		{
			friend.ProfilePicture = loadedPicture;
		}
	}
	
	/// <summary>
	/// Returns false when it opened a new entry, meaning the caller must make the native call, and
	/// true when that call is already in flight. The timestamp comes from the first request only:
	/// an entry opened at 2.0 and joined at 9.0 fires both callbacks once Time.time passes 12.0.
	/// </summary>
	private bool AddToCallbackList(GigyaCallType type, object callback, int originHashCode)
	{
		GigyaObject GO = PendingCalls.Find(item => item.type == type);

		GigyaCall cw = new GigyaCall();
		cw.callBack = callback;
		cw.originHashCode = originHashCode;

		if(GO == null)
		{
			GO = new GigyaObject();
			GO.creationTimeStamp = Time.time;
			GO.type = type;
			
			// The first request is stored even with a null callback, so the entry exists to carry
			// the timeout. Later requests with a null callback, or from an origin already waiting,
			// are dropped.
			GO.callBacks.Add(cw);

			PendingCalls.Add(GO);
			
			return false;
		}else
		{
			if(callback != null && !HashCodeInList(GO, originHashCode))
				GO.callBacks.Add(cw);
		}
		
		return true;
	}

	/// <summary>
	/// Origins are compared by the hash of the callback's target, so two methods on one object
	/// cannot both wait on the same call type.
	/// </summary>
	bool HashCodeInList(GigyaObject GO, int originHashCode)
	{
		int cnt = GO.callBacks.Count;
		while(--cnt >= 0)
		{
			if(GO.callBacks[cnt].originHashCode == originHashCode)
			{
				Jets.LogWarning("Unable to call: " + GO.type + " - already have a pending call from this class");
				return true;
			}
		}
		return false;
	}

	private int GetOriginHashCode(System.Delegate callback)
	{
		if(callback == null || callback.Target == null)
			return 0;
		return callback.Target.GetHashCode();
	}
	/// <summary>
	/// Each Failed handler removes the entry before firing TIME_OUT. A reply that arrives
	/// afterwards finds no entry, logs an error and fires nothing.
	/// </summary>
	private void HandleTimeOut(GigyaObject call)
	{
		switch(call.type)
		{
		case GigyaCallType.Login:
				OnLoginFailed(TIME_OUT);
				break;
		case GigyaCallType.Logout:
				OnLogoutFailed(TIME_OUT);
				break;
		case GigyaCallType.GetFriends:
				OnGetFriendsFailed(TIME_OUT);
				break;
		case GigyaCallType.GetHighScore:
				OnGetHighScoresFailed(TIME_OUT);
				break;
		case GigyaCallType.Load:
				OnLoadFailed(TIME_OUT);
				break;
		case GigyaCallType.Save:
				OnSaveFailed(TIME_OUT);
				break;
		case GigyaCallType.SetOptIn:
				OnSetOptInFailed(TIME_OUT);
				break;
		case GigyaCallType.NotifyAction:
				OnNotifyActionFailed(TIME_OUT);
				break;
		case GigyaCallType.MakeWallPost:
				OnWallPostFailed(TIME_OUT);
				break;
		case GigyaCallType.FacebookGameRequest:
				OnFacebookRequestFailed(TIME_OUT);
				break;
		}
	}
	
	
	/// <summary>
	/// IsLoggedIn and User are set and time is unfrozen before the callbacks fire. That lets a
	/// callback go straight on to GetFriends or Save without getting NOT_LOGGED_IN.
	/// </summary>
	private void OnLoginSuccess(string userData)
	{
		Hashtable data = (Hashtable)MiniJSON.JsonDecode(userData);
	
		IsLoggedIn = true;		
		LoginPlatform = GigyaHelper.GetLoginProvider(data);
		
		User = GigyaHelper.CreateUserFromHash(data);
		User.UserType = GigyaUserType.self;

		User.TimestampSig = GigyaHelper.GetTimeStampSig(ref data);

		User.UIDSig = GigyaHelper.GetUIDSig(ref data);

		GA.API.User.NewUser(User.Gender, User.Birthyear, User.NumberOfFriends);
		
		IsAttemptingToLogin = false;
		UnFreezeTime();
		FireUserCallbacks(GigyaCallType.Login, true, STATUS_OK, User, LoginPlatform);
	}

	private void OnLoginFailed(string errorMessage)
	{
		IsAttemptingToLogin = false;
		UnFreezeTime();
		FireUserCallbacks(GigyaCallType.Login, false, errorMessage, null, GigyaLoginPlatform.None);
	}
	
	private void OnLogoutSuccess(string unusedString)
	{
		// Clearing Friends makes the next GetFriends fetch from the server again.
		User = null;
		Friends = null;
		
		IsLoggedIn = false;
		
		LoginPlatform = GigyaLoginPlatform.None;
		
		FireGeneralCallbacks(GigyaCallType.Logout, true, STATUS_OK);
	}
	
	private void OnLogoutFailed(string errorMessage)
	{
		FireGeneralCallbacks(GigyaCallType.Logout, false, errorMessage);
	}
	
	private void OnGetFriendsSuccess(string friendsData)
	{	
		Hashtable data = (Hashtable)MiniJSON.JsonDecode(friendsData);

		List<GigyaUser> tempFriends = new List<GigyaUser>();
		
		// A reply without "friends" still caches an empty, non-null list, so GetFriends will not
		// ask again until logout.
		if(data.Contains("friends"))
		{
			foreach(Hashtable usr in (ArrayList)data["friends"])
			{
				GigyaUser user =  GigyaHelper.CreateUserFromHash(usr);
				user.UserType = GigyaUserType.friend; 
				tempFriends.Add(user);
			}

		}
		Friends = tempFriends;
		FireFriendsCallbacks(GigyaCallType.GetFriends,true, STATUS_OK, Friends);
	}
	
	private void OnGetFriendsFailed(string errorMessage)
	{
		FireFriendsCallbacks(GigyaCallType.GetFriends, false, errorMessage, null);
	}
	
	private void OnGetHighScoresSuccess(string highScoreData)
	{
		Hashtable data = (Hashtable)MiniJSON.JsonDecode(highScoreData);
		
		List<GigyaScoringUser> tempScores = new List<GigyaScoringUser>();

		if(data.Contains("users"))
		{
			foreach(Hashtable usr in (ArrayList)data["users"])
			{
				GigyaScoringUser scoringUser = (GigyaScoringUser)GigyaHelper.CreateUserFromHash(usr);
				scoringUser.Achievements = GigyaHelper.GetAchievementsFromHash(usr);
				tempScores.Add(scoringUser);

				//Should fill in some more information about the users, so we can show data necesarry or updated data 
				if(scoringUser.UserType == GigyaUserType.self)
				{
					// Ranks are copied onto the player and onto matching cached friends, so their
					// Rank reflects the last leaderboard fetch.
					User.Rank = scoringUser.Rank;
				}
				else if(scoringUser.UserType == GigyaUserType.friend && Friends!= null)
				{
					GigyaUser friend = Friends.Find(item => item.UID == scoringUser.UID);
					if(friend != null)
						friend.Rank = scoringUser.Rank;
				}
			}
		}

		FireScoreCallbacks(GigyaCallType.GetHighScore,true, STATUS_OK, tempScores);

	}
	
	private void OnGetHighScoresFailed(string errorMessage)
	{
		FireScoreCallbacks(GigyaCallType.GetHighScore, false, errorMessage, null);
	}
	
	private void OnSaveSuccess(string unusedString)
	{
		FireGeneralCallbacks(GigyaCallType.Save, true, STATUS_OK);
	}
	
	private void OnSaveFailed(string errorMessage)
	{
		FireGeneralCallbacks(GigyaCallType.Save, false, errorMessage);
	}
	
	private void OnLoadSuccess(string saveData)
	{
		FireStringCallbacks(GigyaCallType.Load, true, STATUS_OK, saveData);
	}

	private void OnLoadFailed(string errorMessage)
	{
		FireStringCallbacks(GigyaCallType.Load, false, errorMessage, string.Empty);
	}
	
	private void OnSetOptInSuccess(string unusedString)
	{
		FireGeneralCallbacks(GigyaCallType.SetOptIn, true, STATUS_OK);
	}
	
	private void OnSetOptInFailed(string errorMessage)
	{
		FireGeneralCallbacks(GigyaCallType.SetOptIn, false, errorMessage);
	}
	
	private void OnNotifyActionSuccess(string unusedString)
	{
		FireGeneralCallbacks(GigyaCallType.NotifyAction, true, STATUS_OK);
	}
	
	private void OnNotifyActionFailed(string errorMessage)
	{
		FireGeneralCallbacks(GigyaCallType.NotifyAction, false, errorMessage);
	}
	
	private void OnWallPostSuccess(string unusedString)
	{
		FireGeneralCallbacks(GigyaCallType.MakeWallPost, true, STATUS_OK);
	}
	
	private void OnWallPostFailed(string errorMessage)
	{
		FireGeneralCallbacks(GigyaCallType.MakeWallPost, false, errorMessage);
	}
	
	private void OnFacebookRequestSuccess(string unusedString)
	{
		FireGeneralCallbacks(GigyaCallType.FacebookGameRequest, true, STATUS_OK);
	}
	
	private void OnFacebookRequestFailed(string errorMessage)
	{
		FireGeneralCallbacks(GigyaCallType.FacebookGameRequest, false, errorMessage);
	}
	
	private void OnFacebookUninvitedFriends(string response)
	{
		object tempData = MiniJSON.JsonDecode(response);
		
		Hashtable objectHas = (Hashtable)tempData;
		List<GigyaUser> tempFriends = new List<GigyaUser>();
		
		if(objectHas.Contains("data"))
		{
			foreach(Hashtable usr in (ArrayList)objectHas["data"])
			{
				GigyaUser user =  GigyaHelper.CreateuserFromInvitableFacebookFriend(usr);
				tempFriends.Add(user);
			}
		}
		
		// Invitable friends are appended to the cached list and delivered through the pending
		// GetFriends entry. Without such an entry an error is logged and nothing fires. Without a
		// cached list (before GetFriends succeeded, or after logout) the reply is dropped.
		if(Friends == null)
			return;
		Friends.AddRange(tempFriends);
		FireFriendsCallbacks(GigyaCallType.GetFriends, true, STATUS_OK, Friends);
	}
	
	#endregion
	
	#region helper functions for callbacks
	/// <summary>
	/// Removes the entry before its callbacks run. A callback that starts a new call of the same
	/// type then opens a fresh entry and triggers the native call, instead of joining a finished
	/// one.
	/// </summary>
	private GigyaObject GetObjectFromList(GigyaCallType type)
	{
		GigyaObject GO = PendingCalls.Find(item => item.type == type);
		if(GO == null)
		{
			Jets.LogError("UNABLE TO FIND " + type + " IN PENDINGCALLS");
			return null;
		}
		
		PendingCalls.Remove(GO);
		
		return GO;
	}
	
	private void FireGeneralCallbacks(GigyaCallType type, bool succesfull, string statusCode) 
	{
		GigyaObject GO = GetObjectFromList(type);
		if(GO == null)
			return;

		
		for(int i = 0; i < GO.callBacks.Count; ++i)
		{
			GigyaCallback callBack = GO.GetCallback<GigyaCallback>(i);
			// The null callback a first request may store comes back as null and is skipped.
			if(callBack == null)
				continue;
			
			callBack(succesfull, statusCode);
		}
	}
	
	private void FireUserCallbacks(GigyaCallType type, bool succesfull, string statusCode, GigyaUser userData, GigyaLoginPlatform platform)
	{
		GigyaObject GO = GetObjectFromList(type);
		
		if(GO == null)
			return;
		
		
		for(int i = 0; i < GO.callBacks.Count; ++i)
		{
			GigyaUserCallback  callBack = GO.GetCallback<GigyaUserCallback>(i);
			if(callBack == null)
				continue;
			
			callBack(succesfull, statusCode, userData, platform);
		}
	}
	
	private void FireFriendsCallbacks(GigyaCallType type, bool succesfull, string statusCode, List<GigyaUser> friendsData)
	{
		GigyaObject GO = GetObjectFromList(type);
		
		if(GO == null)
			return;
		
		
		for(int i = 0; i < GO.callBacks.Count; ++i)
		{
			GigyaFriendsCallback  callBack = GO.GetCallback<GigyaFriendsCallback>(i);
			if(callBack == null)
				continue;
			
			callBack(succesfull, statusCode, friendsData);
		}
	}
	
	private void FireStringCallbacks(GigyaCallType type, bool succesfull, string statusCode, string data)
	{
		GigyaObject GO = GetObjectFromList(type);
		
		if(GO == null)
			return;
		
		
		for(int i = 0; i < GO.callBacks.Count; ++i)
		{
			GigyaStringCallback  callBack = GO.GetCallback<GigyaStringCallback>(i);
			if(callBack == null)
				continue;
			
			callBack(succesfull, statusCode, data);
		}
	}
	
	private void FireScoreCallbacks(GigyaCallType type, bool succesfull, string statusCode, List<GigyaScoringUser> ScoringUsers)
	{
		GigyaObject GO = GetObjectFromList(type);

		if(GO == null)
			return;

		
		for(int i = 0; i < GO.callBacks.Count; ++i)
		{
			GigyaScoreCallback callBack = GO.GetCallback<GigyaScoreCallback>(i);
			if(callBack == null)
				continue;
			
			callBack(succesfull, statusCode, ScoringUsers);
		}
	}

	#endregion
}
