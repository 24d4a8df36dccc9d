using UnityEngine;

/// <summary>
/// Posts a story with one of the shared pictures to the player's wall, linking back to the game's
/// page (GlobalGameplaySettings.SocialShareInfo).
/// </summary>
public static class GigyaWallPoster
{
	public static void MakeWallPost(string title, string description, string userMessage, string subtitle, string pictureName, GigyaCallback callback)
	{
		GlobalGameplaySettings.SocialShareInfoSettings share = GlobalGameplaySettings.Values.SocialShareInfo;
		string pictureUrl = string.IsNullOrEmpty(pictureName) ? string.Empty : share.PictureSharingUrl + pictureName;

		GigyaCommunicator communicator = Object.FindObjectOfType<GigyaCommunicator>();
		communicator.WallPost(title, description, userMessage, subtitle, share.WallPostLinkFacebook, title, pictureUrl, share.WallPostLinkFacebook, "image", callback);
	}
}
