using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads the Gigya replies, as MiniJSON Hashtables (numbers as double), into GigyaUsers.
/// </summary>
public static class GigyaHelper
{
	public static GigyaLoginPlatform GetLoginProvider(Hashtable data)
	{
		switch(GetString(data, "loginProvider"))
		{
		case "facebook":
			return GigyaLoginPlatform.Facebook;
		case "googleplus":
			return GigyaLoginPlatform.GooglePlus;
		case "twitter":
			return GigyaLoginPlatform.Twitter;
		}
		return GigyaLoginPlatform.None;
	}

	/// <summary>
	/// Always a GigyaScoringUser, so leaderboard entries can be cast to it. UserType is friend unless
	/// the entry says isSelf.
	/// </summary>
	public static GigyaUser CreateUserFromHash(Hashtable data)
	{
		GigyaScoringUser user = new GigyaScoringUser();
		user.UID = GetString(data, "UID");
		user.NickName = GetString(data, "nickname");
		user.FirstName = GetString(data, "firstName");
		user.ProfilePictureUrl = GetString(data, "photoURL");
		user.IsSiteUID = data["isSiteUID"] is bool && (bool)data["isSiteUID"];
		user.UserType = data["isSelf"] is bool && (bool)data["isSelf"] ? GigyaUserType.self : GigyaUserType.friend;
		user.Rank = GetInt(data, "rank");
		user.Birthyear = GetInt(data, "birthYear");
		user.NumberOfFriends = GetInt(data, "friendsCount");

		string gender = GetString(data, "gender");
		user.Gender = gender == "m" ? GA_User.Gender.Male : (gender == "f" ? GA_User.Gender.Female : GA_User.Gender.Unknown);

		// The provider's own id of the user, from the first identity.
		ArrayList identities = data["identities"] as ArrayList;
		if(identities != null && identities.Count > 0)
			user.providerUID = GetString((Hashtable)identities[0], "providerUID");
		return user;
	}

	/// <summary>
	/// A friend from Facebook's invitable-friends list, who does not play yet.
	/// </summary>
	public static GigyaUser CreateuserFromInvitableFacebookFriend(Hashtable data)
	{
		GigyaUser user = new GigyaUser();
		user.UID = GetString(data, "id");
		user.providerUID = user.UID;
		user.NickName = GetString(data, "name");
		user.FirstName = data.Contains("first_name") ? GetString(data, "first_name") : user.NickName;
		user.UserType = GigyaUserType.friend;

		Hashtable picture = data["picture"] as Hashtable;
		if(picture != null && picture["data"] is Hashtable)
			user.ProfilePictureUrl = GetString((Hashtable)picture["data"], "url");
		return user;
	}

	public static string GetTimeStampSig(ref Hashtable data)
	{
		return GetString(data, "signatureTimestamp");
	}

	public static string GetUIDSig(ref Hashtable data)
	{
		return GetString(data, "UIDSignature");
	}

	public static List<Hashtable> GetAchievementsFromHash(Hashtable data)
	{
		List<Hashtable> achievements = new List<Hashtable>();
		ArrayList list = data["achievements"] as ArrayList;
		if(list != null)
		{
			foreach(Hashtable achievement in list)
				achievements.Add(achievement);
		}
		return achievements;
	}

	private static string GetString(Hashtable data, string key)
	{
		return data[key] == null ? null : data[key].ToString();
	}

	private static int GetInt(Hashtable data, string key)
	{
		return data[key] is double ? (int)(double)data[key] : 0;
	}
}
