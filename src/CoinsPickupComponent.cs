/*
 * Coin pickup with the coin particle effect; its stamp sound depends on the classification and
 * plays only if a player controller was found.
 */
using UnityEngine;

public class CoinsPickupComponent : BasePickupComponent {
	
	protected override void Start ()
	{
		base.Start();

        if (lib != null)
            particleResource = lib.GetPrefabsByName("r_Particles_Coins");
    }

    protected override void PlaySound()
	{
		if(playerController != null) {
            
			AudioManager.coinAudio.PlayStampSound(classification);
		}
	}
}
