/*
 * Holds a profile for the logged-in user or a friend, which GigyaCommunicator fills from login,
 * friend and score replies.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


public class GigyaScoringUser : GigyaUser
{
	public List<Hashtable> Achievements;
}

public class GigyaUser
{
	public string UID;
	public string NickName;
	public string FirstName;
	public string ProfilePictureUrl;
	/// <summary>
	/// Null until loaded; GetProfilePictureById loads only while null.
	/// </summary>
	public Texture2D ProfilePicture;
	
	/// <summary>
	/// SetUid sets this to true.
	/// </summary>
	public bool IsSiteUID;
	
	public GigyaUserType UserType;
	/// <summary>
	/// Copied in from high-score rows.
	/// </summary>
	public int Rank;
	
	public DateTime BirthDay;
	public string providerUID;
	
	public GA_User.Gender Gender;
	public int Birthyear;
	public int NumberOfFriends;
	
	public string UIDSig;
	public string TimestampSig;
	
	public override string ToString ()
	{
		return "Nickname: " + NickName + ", type: " + UserType + ", Uid:" + UID;
	}
}
