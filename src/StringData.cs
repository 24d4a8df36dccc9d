using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class StringData
{
    public string Name; // wrapper element_name
    public string Key; // element_name
    public string Text; //  value of node_name
    [NonSerialized]
    public List<StringData> Children; // child nodes when this node is a container

    /// <summary>
    /// These field names must match RuntimePlatform member names exactly, because DictionaryHelper
    /// finds them by reflection; a renamed field is silently ignored. A non-null value replaces
    /// Text on that platform.
    /// </summary>
    public string Android;
    public string IPhonePlayer; // ios
    
    public string OSXEditor; // macos
    public string OSXPlayer; // macos
    public string WindowsPlayer; // windows
    public string OSXWebPlayer; // macos
    public string OSXDashboardPlayer;
    public string WindowsWebPlayer; // windows
    public string WiiPlaye; // wii
    public string WindowsEditor; // windows
    public string PS3; // ps3
    public string NaCl;
    public string LinuxPlayer;
    public string FlashPlayer;
    public string MetroPlayerX86;
    public string MetroPlayerX64;
    public string MetroPlayerARM;
    public string WP8Player;
    public string BB10Player;
}
