/*
 * On Awake, loads each configured Resources path asynchronously, one at a time. It exposes
 * progress from 0 to 1 and sets isComplete once every request has finished.
 */
using System.Collections;
using UnityEngine;

public class JetsAssetPreloader : MonoBehaviour
{
	public string[] ScannedResourcePaths;
	public string ResourceSubFolder = "Textures";
	public string[] IncludeExtentions = new string[]{"PNG", "JPG"};

	public float progress
	{
		get; private set;
	}

	public bool isComplete
	{
		get; private set;
	}

	void Awake()
	{
		StartCoroutine(LoadAssetsAsync());
	}

	private IEnumerator LoadAssetsAsync()
	{
		if(ScannedResourcePaths == null || ScannedResourcePaths.Length == 0)
		{
			Debug.LogError("JetsAssetPreloader error: No paths found to preload!");
			yield break;
		}

		// Each path gets an equal share. With 4 paths each is worth 0.25, so halfway through the
		// second request progress reads 0.25 + 0.125 = 0.375.
		float increment = 1f / ScannedResourcePaths.Length;
		float localProgress = 0;

		foreach(string path in ScannedResourcePaths)
		{
			ResourceRequest request = Resources.LoadAsync(path.Replace("\\", "/"));
			if(request == null)
			{
				localProgress += increment;
				progress = localProgress;
				continue;
			}

			while(!request.isDone)
			{
				progress = Mathf.Clamp01(localProgress + (increment * request.progress));
				yield return null;
			}

			progress = localProgress = Mathf.Clamp01(localProgress + increment);
		}

		// Never set when no paths are configured, because the coroutine exits early.
		isComplete = true;
	}
}
