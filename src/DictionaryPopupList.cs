using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DictionaryPopupList : MonoBehaviour 
{
    /// <summary>
    /// This key will also be used if the language file is changed be carefull if updating this to a new key.
    /// </summary>
    [SerializeField]
    string key = string.Empty;

    public string GetKey()
    {
        return key;
    }

    /// <summary>
    /// The key is stored even when options is null or empty.
    /// </summary>
    public void UpdatePopupList(string key, List<StringData> options)
    {
        this.key = key;

        if(options == null || options.Count == 0)
        {
            return;
        }
    }

    void OnEnable()
    {
        
    }
}
