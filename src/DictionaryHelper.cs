/*
 * Builds StringDataDictionary trees from spreadsheet JSON rows or XML resource files and reads
 * text out of them. LoadFromResources deserializes a language file, falling back to
 * DictionaryManager.FallbackLanguage, then ReplaceTextWithPlatformValues swaps each leaf's Text
 * for its platform value. GetText wraps GetStringData, which resolves dotted keys by matching
 * containers on Name and the final segment on Key. Spreadsheet parsing gives a flat list under the
 * root, so its entries resolve only by single-segment keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DictionaryHelper
{
	public static StringDataDictionary ParseGoogleSpreadsheetData(Newtonsoft.Json.Linq.JArray data)
	{
		// -1 marks the column as not yet found, and the first row may name it in its 'Lang column'
		// property.
		int langColumn = -1;
		
		Newtonsoft.Json.Linq.JToken langToken = data.SelectToken("[0]['Lang column']");
		if (langToken != null)
		{
			langColumn = (int)langToken;
		}
		
		if (langColumn == -1)
		{
			Jets.LogWarning("Lang column not found in first row, using column 1");
			langColumn = 1;
		}
		
		StringDataDictionary stringDictionary = new StringDataDictionary();
		stringDictionary.StringData = new StringData();
		stringDictionary.StringData.Children = new List<StringData>();
		
		for (int i = 0; i < data.Count; i++)
		{
			// Column 0 holds the key, and rows whose key is empty are skipped.
			var key = data[i][0].ToString();
			//First row is empty
			if (string.IsNullOrEmpty(key))
				continue;
			
			var text = data[i][langColumn].ToString();

			Jets.Log(key + " " + text);
			
			StringData sd = new StringData();
			sd.Key = key;
			sd.Text = text;
			
			stringDictionary.StringData.Children.Add(sd);
		}
		
		return stringDictionary;
		
	}
	
	public static StringDataDictionary LoadFromResources( SystemLanguage language, RuntimePlatform platform)
	{
		string platformName = Enum.GetName(typeof(RuntimePlatform), platform);

		// The resource path uses the enum name, so SystemLanguage.English loads
		// Resources/Data/English.
		TextAsset textFile = Resources.Load("Data/" + Enum.GetName(typeof(SystemLanguage), language)) as TextAsset;
		
		if( textFile == null)
		{
			Jets.Log("Default language(" + language + ") can not be found, switching to '"+DictionaryManager.FallbackLanguage+"'");
			//Set system language to fallback language
			language =  DictionaryManager.FallbackLanguage;
			textFile = Resources.Load("Data/" + Enum.GetName(typeof(SystemLanguage), language)) as TextAsset;
		}
		
		if(textFile == null)
		{
			Jets.LogWarning("Fallback(" + DictionaryManager.FallbackLanguage + ") language could not be found! Make sure you've got atleast a '" + DictionaryManager.FallbackLanguage + ".xml' file dictionary in your /Resources/Data/ folder");
			// Returns null when neither language has a file, and DictionaryManager then keeps a
			// null dictionary.
			return null;		
		}
		
		StringDataDictionary startupStringDictionary = SerializeAndEncryptHelper.DeserializeXML<StringDataDictionary>(textFile.text);
		
		ReplaceTextWithPlatformValues(startupStringDictionary.StringData, platformName);

		return startupStringDictionary;
	}	
	
	public static void ReplaceTextWithPlatformValues( StringData node, string platformName)
	{
		// A node counts as a container only when it has both children and a non-empty Name;
		// anything else, an unnamed root included, is handled as a leaf.
		bool isNodeContainer = node.Children != null && !string.IsNullOrEmpty(node.Name);
		
		if( isNodeContainer)
		{		
			for( int i = 0; i < node.Children.Count; i++)
			{
				ReplaceTextWithPlatformValues(node.Children[i], platformName);
			}
		}
		else
		{
			// The platform name selects a StringData field by reflection, so
			// RuntimePlatform.Android reads the Android field; a name with no matching field
			// yields null.
			System.Reflection.FieldInfo platformField = string.IsNullOrEmpty(platformName) ? null : typeof(StringData).GetField(platformName);
			string platformValue = platformField != null ? (string)platformField.GetValue(node) : null;
			
			// A leaf with no value for this platform keeps its default Text.
			if( platformValue != null)
			{
				node.Text = platformValue;
			}
			else if( node.Text == null)
			{
				Jets.Log("Couldn't parse " + node.Key + ", it has no platform dependent or default text!");
			}
		}
	}
	
	public static string GetText(StringDataDictionary dictionary, string key, bool showWarnings = true)
	{	
		if(dictionary == null)
		{
			Jets.LogWarning("StringDictionary == null, this should not happen");
			// A missing dictionary and a missing key both yield an empty string, so callers can't
			// tell them apart from empty text.
			return string.Empty;
		}
		StringData result = GetStringData(dictionary, key, showWarnings);
		if(result == null)
			return string.Empty;
		
		return result.Text;
	}
	
	/// <summary>
	/// Gets the string data object with key.
	/// return null if not found
	/// </summary>
    public static StringData GetStringData(StringDataDictionary dictionary, string key, bool showWarnings = true, bool isNodeContainer = false)
    {
		if(dictionary == null || string.IsNullOrEmpty(key))
		{
			return null;
		}
        
        // For 'menu.title' the split gives 'menu' and 'title': the loop descends into the root
        // child named 'menu', then 'title' is matched by Key among its children.
        string[] keys = key.Split('.');
            
        StringData result = dictionary.StringData;
        
        //Go through all Nodes, to find a key deeper in the tree 
        for( int i = 0; i < keys.Length - 1; i++)
        {
            if ( result.Children == null)
            {
                if(showWarnings)
					Jets.Log(keys[i] + " is no Node container! Full key: " + key);
                return null;
            }
            
            result = result.Children.Find( x => {return x.Name != null && x.Name.Equals(keys[i]);} ) as StringData;
            
            if (result == null)
            {
                if(showWarnings)
					Jets.LogWarning("Node container with Name '" + keys[i] + "' doesn't exist in the Dictionary! Full key: " + key);
                return null;
            }
        }
        
        string lastKey = keys[keys.Length-1];
		StringData value = null;
		// When isNodeContainer is set, the last segment is matched on Name instead, which returns
		// a whole container node.
		if( isNodeContainer)
        {
			value = result.Children.Find( x => {return x.Name != null && x.Name.Equals(lastKey); } ) as StringData;
		}
		else
		{
			value = result.Children.Find( x => {return x.Key != null && x.Key.Equals(lastKey); } ) as StringData;
		}
	
		if( value == null)
        {
            if(showWarnings)
				Jets.LogWarning("Node with Name " + lastKey + "' doesn't exist in the Dictionary! Full key: " + key);
            return null;
        }
		
		return value;
	}
	
	public static string[] GetAvailableKeys(StringDataDictionary stringDictionary)
	{
		// Only the root's direct children are listed, so keys nested inside containers are not
		// returned.
		if(stringDictionary == null || stringDictionary.StringData == null || stringDictionary.StringData.Children == null)
			return null;
		
		List<string> entries = new List<string>();
		foreach( StringData sd1 in stringDictionary.StringData.Children)
		{
			// Entries without a Key are skipped, so the array can be empty.
			if(sd1 == null || string.IsNullOrEmpty(sd1.Key) )
				continue;
			
			entries.Add(sd1.Key);
		}

		return entries.ToArray();
	}
	
}
