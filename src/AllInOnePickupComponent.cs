/*
 * Pickup that uses the coin particle effect and chooses its pickup sound from the classification
 * set by Init: allInOne_Key, allInOne_Tullips and allInOne_WoodenShoe get their own sounds.
 */
using UnityEngine;

public class AllInOnePickupComponent : BasePickupComponent {
	//private variables
	ResourcePickupInfo myInfo = null;
	
	protected override void Start ()
	{
		base.Start();
		if(lib!=null) particleResource = lib.GetPrefabsByName("r_Particles_Coins");
		if(myInfo==null) myInfo = gameObject.GetComponent< ResourcePickupInfo>();
	}
	
	protected override void PlaySound()
	{
		// Default for every classification not matched below.
		string sound = "PickupCoin"; 
		switch(classification) {
		case PickupClassification.allInOne_Key: sound = "PickupKey"; break;
		case PickupClassification.allInOne_Tullips: sound = "PickupFlowers"; break;
		case PickupClassification.allInOne_WoodenShoe: sound = "PickupClog"; break;
		}
		AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX,sound);
	}
}
