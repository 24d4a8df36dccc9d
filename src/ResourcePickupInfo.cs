/*
 * Tags a pickup object with its classification and an optional custom key.
 */
using UnityEngine;

public class ResourcePickupInfo : MonoBehaviour 
{
	public	PickupClassification	classification;
    public  string                  customKey;
}
