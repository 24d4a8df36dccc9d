/*
 * Holds a text tree plus popup data; GetPopupData scans Popups backwards, so the last entry with a
 * matching Id wins, else it returns null.
 */
using System;
using System.Collections.Generic;

public class StringDataDictionary
{
    public StringData StringData;
	
	public string Version; // version
	public string Language; // language
	public List<PopupData> Popups; //popup strings
	
	public PopupData GetPopupData(string id)
	{
		for (int x = Popups.Count - 1; x > -1; x--)
		{
			if (Popups[x].Id == id)
				return Popups[x];
		}
		return null;
	}
}
