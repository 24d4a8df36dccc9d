/*
 * Saves, loads and deletes ghost data as unencrypted XML under one fixed key. The XML work runs
 * through SerializeAndEncryptHelper on a background thread.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

public class SavegameManager : BaseManager
{
	String ghostSaveKey = "GhostData";
	
	public SavegameManager()
	{
        // Default constructor
	}
	
	#region BaseManager
	
	public override void Awake()
	{
		base.Awake();
		// Registers this instance with the gameplay access point, so gameplay code can reach the
		// save functions.
		GameplayAccesPoint.Instance.saveManager = this;
	}
	
	public override void Pause()
	{
        
	}

	public override void Resume()
	{
        
	}

	public override void Shutdown()
	{
        
	}
	#endregion
	
	
	
	/// <summary>
	/// Pass the same includedTypes to SaveGhostData and LoadGhostData so the stored XML can be read
	/// back.
	/// </summary>
	public void SaveGhostData(GhostSaveData ghostData, Type[] includedTypes)
	{
		SerializeAndEncryptHelper.SerializeAndSaveXML(ghostData, ghostSaveKey, includedTypes, encrypt: false, threaded: true);
	}
	
	public GhostSaveData LoadGhostData(Type[] includedTypes)
	{
		return SerializeAndEncryptHelper.LoadAndDeserializeXML<GhostSaveData>(ghostSaveKey, includedTypes, encrypted: false, threaded: true);
	}
	
	public void DeleteGhostData()
	{
		SerializeAndEncryptHelper.DeleteFile(ghostSaveKey);
	}
	
	private double CurrentTimeStamp { get { return (DateTime.UtcNow - (new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc))).TotalSeconds; } }
}
