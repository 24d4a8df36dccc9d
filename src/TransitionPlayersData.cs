/*
 * Serializable holder for two player names and a screenshot texture.
 */
using System;
using UnityEngine;

[Serializable]
public class TransitionPlayersData
{
	public string Player1Name = string.Empty;
	public string Player2Name = string.Empty;
	public Texture2D screenshot;
}
