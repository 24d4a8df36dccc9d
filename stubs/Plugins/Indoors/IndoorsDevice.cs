// Stand-in for the indoo.rs indoor-positioning SDK and the device's beacons (none here): authorised, connects to any building,
// and is in no zone unless the player's --zone names some (comma-separated).
using System;
using UnityEngine;

public static class IndoorsDevice
{
    public static bool LocalizationAuthorized
    {
        get { return true; }
    }

    public static bool Bluetooth { get; set; }

    [RuntimeInitializeOnLoadMethod]
    static void PowerOn()
    {
        Bluetooth = true;
    }

    // Reports the connection to the building on a later frame.
    public static void Connect(string apiKey, long buildingId, Action<bool> onConnected)
    {
        PluginRunner.NextFrame(() => onConnected(true));
    }

    // The zones the device is in now; none while Bluetooth is off.
    public static string[] CurrentZones()
    {
        string zone = EngineHost.Options.Zone;
        if (!Bluetooth || string.IsNullOrEmpty(zone))
        {
            return new string[0];
        }
        return zone.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
