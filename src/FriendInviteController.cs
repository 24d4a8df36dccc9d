/*
 * Keeps the social ids of friends who were sent invites, saved in PlayerPrefs as one comma-joined
 * string. The constructor loads them, and AddFriendToList appends an id and rewrites the whole
 * string. An id that contains a comma comes back as several ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendInviteController
{
    private const string friendInvitesId = "friendsInvitesId";

    private List<string> friendSocialIds;

    public FriendInviteController()
    {
        string saveString = PlayerPrefs.GetString(friendInvitesId, string.Empty);
        friendSocialIds = new List<string>();
        if (saveString != string.Empty)
        {
            string[] myIds = saveString.Split(',');

            for (int i = 0; i < myIds.Length; i++)
            {
                friendSocialIds.Add(myIds[i]);
            }
        }
    }

    public void AddFriendToList(string socialId)
    {
        // Duplicates are not checked, so one id can be stored twice.
        friendSocialIds.Add(socialId);
        SaveFriendIds();
    }

    public bool HasPendingInvite(string socialId)
    {
        int index = friendSocialIds.FindIndex(delegate(string item) { return item == socialId; });
        return index != -1;
    }

    /// <summary>
    /// Only the saved key is removed; the in-memory list keeps its ids, and the next
    /// AddFriendToList saves them again.
    /// </summary>
    public void ClearFriendsId()
    {
        PlayerPrefs.DeleteKey(friendInvitesId);
    }

    void SaveFriendIds()
    {
        string saveString = string.Empty;
        for (int i = 0; i < friendSocialIds.Count; i++)
        {
            saveString += friendSocialIds[i];
            if (i != friendSocialIds.Count - 1)
            {
                saveString += ",";
            }
        }
        PlayerPrefs.SetString(friendInvitesId, saveString);
        PlayerPrefs.Save();
    }
}
