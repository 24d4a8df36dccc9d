using UnityEngine;
using System;

public class DictionaryManager : BaseManager
{
    public static DictionaryManager Instance;

    public string webAppUrl;
    public string spreadsheetId;
    public string worksheetName;
    public string passcode;
    public bool debugMode;
    
    public static SystemLanguage FallbackLanguage = SystemLanguage.English;
    public static SystemLanguage DefaultLanguage = SystemLanguage.English;
    public static RuntimePlatform DefaultPlatform = RuntimePlatform.WindowsPlayer;

    public StringDataDictionary StringDictionary;

    public override int Order
    {
        get { return 0; }
    }

    /// <summary>
    /// Only the first instance is kept. Destroy(this) removes just this component and leaves its
    /// GameObject.
    /// </summary>
    public override void Awake()
    {
        if (Instance != null)
        {
            Jets.Log("Duplicate DictionaryManager found, destroy this one");
            Destroy(this);
            return;
        }

        Instance = this;
        base.Awake();
    }

    /// <summary>
    /// Loads the texts for the device language and platform. When loading fails StringDictionary
    /// stays null, and helper lookups then return an empty string.
    /// </summary>
    public override void Startup(ManagersSystem managerSystem)
    {
        base.Startup(managerSystem);
        
        var initialLanguage = Application.systemLanguage;
        var initialPlatform = Application.platform;

        StringDictionary = DictionaryHelper.LoadFromResources(initialLanguage, initialPlatform);
        
        if (StringDictionary == null)
        {
            Jets.Log("Failed to initialize properly, will return all strings by their key");
        }
    }
    
    /// <summary>
    /// These are empty so calls don't reach the base versions, which throw.
    /// </summary>
    public override void Pause()
    {
    }

    public override void Resume()
    {
    }

    /// <summary>
    /// After this, GetText gets an empty string and GetKeyFromValue throws until a dictionary is
    /// loaded again.
    /// </summary>
    public override void Shutdown()
    {
        StringDictionary = null;
    }

    /// <summary>
    /// Requires a loaded dictionary.
    /// </summary>
    public string GetKeyFromValue( string value)
    {
        return GetKeyFromValueRecursive(StringDictionary.StringData, value);
    }

    /// <summary>
    /// Returns the Key of the first node whose Text equals value. Direct children are checked
    /// before any subtree, and string.Empty means no match. The root is depth 0, so the default
    /// limit compares nodes down to depth 4.
    /// </summary>
    public string GetKeyFromValueRecursive( StringData currentNode, string value, int depth = 0, int maxDepth = 4)
    {
        string result = string.Empty;

        if( currentNode.Text == value) //Check self
        {           
            return currentNode.Key;     
        }
        
        if( currentNode.Children == null || depth == maxDepth)
            return string.Empty;
        
        StringData node = currentNode.Children.Find( x => {return x.Text != null && x.Text.Equals(value);} );
        
        if( node == null)
        {
            for( int i = 0; i < currentNode.Children.Count; i++)
            {
                result = GetKeyFromValueRecursive(currentNode.Children[i], value, depth + 1);
                if( result != string.Empty)
                    return result;
            }
        }
        else
        {
            return node.Key;
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Passes isNodeContainer as true, so the last key segment is matched against Name and the
    /// container node itself is returned.
    /// </summary>
    public StringData GetStringData(string key)
    {
        return DictionaryHelper.GetStringData(StringDictionary, key, false, true);
    }

    /// <summary>
    /// Returns the string connected to the key.
    /// If the found node has no text, returns a placeholder containing the key
    /// </summary>
    public string GetText(string key, bool showWarnings = true)
    {
        string value = DictionaryHelper.GetText(StringDictionary, key, showWarnings);

        if( value == null)
        {
            Jets.LogWarning("No value for key " + key);
            return "*text_" + key + "*";
        }

        if (debugMode)
        {
            value = "#" + value;
        }
		//\\n is added instead of \n so EncodeXml can encode it into a single xml field
		//So if it is not used in the dictionary editor it has to be fixed before returned
		value = value.Replace("\\n", '\n'.ToString());
        return value;
    }

    /// <summary>
    /// Finds your key's value and takes all params like {tag, value, tag, value} and replaces the tags with the accommodating values.
    /// Note that the tags have to match exactly with the tags in the dictionary.
    /// </summary>
    public string GetDynamicText(string key, params string[] tags) 
    {
        string value = GetText(key);

        if (value == null)
        {
            Jets.LogWarning("Not text found with key " + key);
            return "*text_" + key + "*";
        }
        if (tags == null)
        {
            Jets.LogWarning("Use GetText instead. " + key);
            return GetText(key);
        }

        if (tags.Length % 2 != 0)
        {
            Jets.LogWarning("tags params needs to be even length: key, value, key, value");
            return "*text_" + key + "*";
        }
        string origString = value;
        for (int i = 0; i < tags.Length; i += 2)
        {
            string tag = tags[i];
            string v = tags[i + 1];

            if (value.Contains(tag) == false)
            {
                Jets.LogWarning("Tag [" + tag + "] doesn't exist in Dictionary tag '" + key + "': " + origString);
            }
            value = value.Replace("[" + tag + "]", v);            
        }

        if (value.Equals(string.Empty))
        {
            Jets.LogWarning("Node with key " + key + " has empty text field.");
        }
		//\\n is added instead of \n so EncodeXml can encode it into a single xml line
		//So if it is not used in the dictionary editor it has to be fixed before returned
		value = value.Replace("\\n", '\n'.ToString());
        if (debugMode)
        {
            value = "#" + value;
        }
        return value;
    }
}
