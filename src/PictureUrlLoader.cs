using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads profile pictures by URL on the owner's coroutines. A loaded picture goes to the call's
/// callback, then to onPictureLoaded with its URL; a picture that cannot be had reports nothing, so
/// the avatar shown keeps its default.
/// </summary>
public class PictureUrlLoader
{
	public event PictureLoadedHandler onPictureLoaded;

	private MonoBehaviour owner;

	public PictureUrlLoader(MonoBehaviour owner)
	{
		this.owner = owner;
	}

	public void LoadPicture(string url, PictureLoaded callback = null)
	{
		if(string.IsNullOrEmpty(url))
		{
			Jets.LogWarning("No picture url to load");
			return;
		}
		owner.StartCoroutine(Load(url, callback));
	}

	private IEnumerator Load(string url, PictureLoaded callback)
	{
		WWW www = new WWW(url);
		yield return www;

		if(!string.IsNullOrEmpty(www.error) || www.bytes.Length == 0)
		{
			Jets.LogWarning("Unable to load picture " + url + ": " + www.error);
			yield break;
		}

		Texture2D picture = new Texture2D(2, 2);
		picture.name = url;
		if(callback != null)
			callback(picture);
		if(onPictureLoaded != null)
			onPictureLoaded(picture, url);
	}
}
