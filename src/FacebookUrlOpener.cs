using UnityEngine;

/// <summary>
/// Opens a Facebook page, such as the game's "like us" page, outside the game.
/// </summary>
public class FacebookUrlOpener : MonoBehaviour
{
	public void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}
}
