/*
 * InitIndoors connects with the production key and building id, and OnConnected stores the result
 * and starts localization on success. While connected and not paused, Update copies the device's
 * current zones into currentZones every frame, and IsInZone searches them. Pausing keeps the last
 * zones, while stopping clears them along with the connection. Every step is appended to logs, and
 * is echoed to the log only when ShowDebugLogs is set.
 */
using System;
using UnityEngine;

/// <summary>
/// Indoor-location wrapper: connects to the building of ApplicationGlobals.IndoorsInfo and follows
/// the zones the device is in while localization runs. returnFakeZone (debug) puts it in every zone.
/// </summary>
public class IndoorsCommunicator : MonoBehaviour
{
	public bool IsConnected;
	public bool connecting;
	public bool returnFakeZone;
	public string currentZonesCombined = string.Empty;
	public string logs = string.Empty;

	private string[] currentZones = new string[0];

	public bool LocalizationAuthorized
	{
		get { return IndoorsDevice.LocalizationAuthorized; }
	}

	/// <summary>
	/// Starts false, so polling begins as soon as a connection succeeds.
	/// </summary>
	public bool LocalizationPaused { get; private set; }

	public bool Bluetooth
	{
		get { return IndoorsDevice.Bluetooth; }
		set { IndoorsDevice.Bluetooth = value; }
	}

	public void InitIndoors()
	{
		connecting = true;
		AddLog("Connecting to building " + ApplicationGlobals.IndoorsInfo.productionBuildingID);
		IndoorsDevice.Connect(ApplicationGlobals.IndoorsInfo.productionApiKey, ApplicationGlobals.IndoorsInfo.productionBuildingID, OnConnected);
	}

	private void OnConnected(bool succesfull)
	{
		connecting = false;
		IsConnected = succesfull;
		AddLog(succesfull ? "Connected" : "Connection failed");
		if(succesfull)
			StartIndoors();
	}

	public void StartIndoors()
	{
		LocalizationPaused = false;
		AddLog("Localization started");
	}

	public void PauseIndoors()
	{
		LocalizationPaused = true;
		AddLog("Localization paused");
	}

	/// <summary>
	/// Ends localization and the connection; InitIndoors connects again.
	/// </summary>
	public void StopIndoors()
	{
		LocalizationPaused = true;
		IsConnected = false;
		SetZones(new string[0]);
		AddLog("Localization stopped");
	}

	public bool IsInZone(string zone)
	{
		// The fake flag answers true for any zone, even without a connection.
		bool inZone = returnFakeZone || Array.IndexOf(currentZones, zone) >= 0;
		AddLog("IsInZone " + zone + ": " + inZone);
		return inZone;
	}

	private void Update()
	{
		if(IsConnected && !LocalizationPaused)
			SetZones(IndoorsDevice.CurrentZones());
	}

	private void SetZones(string[] zones)
	{
		currentZones = zones;
		// One zone per line, so the zone list can be shown as text.
		currentZonesCombined = string.Join("\n", zones);
	}

	private void AddLog(string message)
	{
		logs += message + "\n";
		if(ApplicationGlobals.IndoorsInfo.ShowDebugLogs)
			Jets.Log("[Indoors] " + message);
	}
}
