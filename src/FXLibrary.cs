/*
 * Inspector slots for the particle and projector prefabs used for pickups, plane spawn, plane
 * destruction and coin loss; it has no logic.
 */
using UnityEngine;

public class FXLibrary : MonoBehaviour 
{
	public GameObject particleCoinPickup;
	public GameObject particleChestPickup;
	public GameObject particleLetterPickup;
	public GameObject projectorAirplaneBlob;
	public GameObject particlePlaneSpawn;
	public GameObject particlePlaneDestroy;
	public GameObject particleCoinLoss;
}
