using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the clips it is asked for by key from Resources (resourceFolder + key) the first time they
/// are needed, and keeps them for later requests.
/// </summary>
public abstract class JITResourceLoader : MonoBehaviour
{
    public string resourceFolder = "Audio/";

    private Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public virtual void Awake()
    {
    }

    /// <summary>
    /// Returns null when the key is not loaded yet and loadIfMissing is false, or when Resources
    /// has no such clip.
    /// </summary>
    public Object GetAssetByKey(string key, bool loadIfMissing)
    {
        Object asset;
        if (assets.TryGetValue(key, out asset) && asset != null)
        {
            return asset;
        }
        if (!loadIfMissing)
        {
            return null;
        }
        asset = Resources.Load(resourceFolder + key, typeof(AudioClip));
        if (asset != null)
        {
            assets[key] = asset;
        }
        return asset;
    }

    public void PreloadKeys(string[] keys, bool loadIfMissing)
    {
        foreach (string key in keys)
        {
            GetAssetByKey(key, loadIfMissing);
        }
    }
}
