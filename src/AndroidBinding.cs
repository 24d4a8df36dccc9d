/*
 * Forwards each BaseBinding call to a static method of a Java binding class through Unity's JNI
 * wrappers. _gigyaInit must run first: it fetches the current Unity activity, creates the
 * AndroidJavaClass kept in gigyaBinding, and passes the activity and application id to Java. Every
 * other method calls a Java method on that stored class and catches any exception, logging it only
 * when DO_LOGS is set. Bool arguments cross the bridge as the strings "true" or "false".
 */
using UnityEngine;
using System;

public class AndroidBinding : BaseBinding
{
	/// <summary>
	/// When false, failures in calls made after init are dropped silently; a failure in _gigyaInit
	/// is logged whatever this is set to.
	/// </summary>
	public bool DO_LOGS = false;

	/// <summary>
	/// Null until _gigyaInit succeeds; until then each forwarding call throws a
	/// NullReferenceException, which its own catch absorbs.
	/// </summary>
	private AndroidJavaClass gigyaBinding;

	public override void _gigyaInit (string applicationId)
	{
		try {
			// The using blocks dispose the local JNI wrappers for UnityPlayer and its activity
			// once the init call returns, while gigyaBinding is kept for later calls.
			using( AndroidJavaClass  jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject  jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){					
					gigyaBinding = new AndroidJavaClass ("nl.jaltevex.binding.GigyaBinding");
					// The activity goes across as the second argument, after the application id.
					gigyaBinding.CallStatic ("_gigyaInit", applicationId, jo);
				}
			} 
		} catch (Exception ex) {
			Jets.LogWarning("Unable to create java class: " + ex.Message);
		}
	}

	public override void _gigyaAutoLogin ()
	{
		try {
			gigyaBinding.CallStatic ("_gigyaAutoLogin");
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not AUTOLOGIN (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaLogin (string loginProvider, string loginTitle)
	{
		try {
			gigyaBinding.CallStatic ("_gigyaLogin", loginProvider, loginTitle);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not LOGIN (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaLogout ()
	{
		try {
			gigyaBinding.CallStatic ("_gigyaLogout");
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not LOGOUT (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaGetFriends ()
	{
		try {
			gigyaBinding.CallStatic ("_gigyaGetFriends");
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could GET FRIENDS (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaGetHighscores (int numberOfEntries, int numFriends, bool includeSelf)
	{
		try {
			// The two counts pass as Java ints, while includeSelf is turned into a string first.
			gigyaBinding.CallStatic ("_gigyaGetHighscores", numberOfEntries, numFriends, boolConverter (includeSelf));
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not GET HIGHSCORES (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaSave (string oid, string dataType, string fieldName, string saveData)
	{
		try {
			// The Java method names differ from the C# ones here: _gigyaSave calls _gigyaSaveGame,
			// and _gigyaLoad below calls _gigyaLoadGame.
			gigyaBinding.CallStatic ("_gigyaSaveGame", oid, dataType, fieldName, saveData);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not SAVE GAME (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaLoad (string oid, string dataType, string fieldName)
	{
		try {
			gigyaBinding.CallStatic ("_gigyaLoadGame", oid, dataType, fieldName);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not LOAD GAME (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaSetOptIn (bool optin)
	{
		try {
			gigyaBinding.CallStatic ("_gigyaSetOptIn", boolConverter (optin));
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not SET OPT-IN (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaSetUid (string uid)
	{
		try {
			gigyaBinding.CallStatic ("_gigyaSetUid", uid);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not SET ID (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaNotifyAction (string actionName)
	{
		try {
			gigyaBinding.CallStatic ("_gigyaNotifyAction", actionName);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not NOTIFY ACTION (reason: "+ex.Message+")");
		}
	}

	public override void _gigyaWallPost (string title, string description, string userMessage, string subtitle, string linkback, string actionLink, string mediaSrc, string mediaHref, string mediaType)
	{
		try {
			gigyaBinding.CallStatic ("_gigyaWallPost", title, description, userMessage, subtitle, linkback, actionLink, mediaSrc, mediaHref, mediaType);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not WALLPOST (reason: "+ex.Message+")");
		}
	}

	public override void _facebookGameRequest (string message, string receiverId, string objectId)
	{
		try {
			gigyaBinding.CallStatic ("_facebookGameRequest", message, receiverId, objectId);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not GAMEREQUEST (reason: "+ex.Message+")");
		}
	}

	public override void _facebookGameInvite (string message, string title, string objectID)
	{
		try {
			gigyaBinding.CallStatic ("_facebookGameInvite", message);
		} catch (Exception ex) {
			if(DO_LOGS) Jets.LogWarning("[GIGYABINDING] Could not GAMEINVITE (reason: "+ex.Message+")");
		}
	}

	/// <summary>
	/// Gives lowercase text, so boolConverter(true) returns "true", and Java receives a String
	/// rather than a boolean.
	/// </summary>
	private string boolConverter(bool inBool){
		return (inBool ? "true" : "false");
	}
}
