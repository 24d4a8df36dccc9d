/*
 * Plays a coin sound for each blue stamp pickup, stepping through a numbered series of clips.
 * Outside the Multiplier power-up, a pickup within waitTillFireNext seconds of the last sound is
 * dropped. While the Multiplier effect runs, that throttle is skipped and a coroutine replays the
 * same clip 0.1 seconds later.
 */
#pragma warning disable 0219
using System.Collections;
using UnityEngine;

public class CoinAudioHandler {
    const AudioChannelIDX CHANNEL = AudioChannelIDX.GameSceneFX;

    int coinLastStep = 0;
    float playedLastTimestamp = 0;

    string coinSoundPrefix = "Shepard3Coin";
    int coinPlayIndex = -1;
    int coinTotalClips = 12; // 1-based
    float waitTillFireNext = 0.1f;

    public void Initialize() {
        playedLastTimestamp = Time.time;
    }

    public void PlayStampSound(PickupClassification classification) {
        if(classification != PickupClassification.stampBlue) {
            return;
        }

        PowerUpTypes powerupSelected = GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.powerupType;

        if(powerupSelected == PowerUpTypes.Multiplier) {
            bool multipierActive = GameplayAccesPoint.Instance.playerController.powerUpHandler.activePowerUp.doEffect;

            if(multipierActive) {
                CoroutineStarter.Instance.StartCoroutine(PlaySecondCoinSound());
            }
        } else {
            if((Time.time - playedLastTimestamp) < waitTillFireNext) {
                return; // wait more, busley clipping audio
            }
        }

        PlayCoinSound();
    }

    void PlayCoinSound(bool goUp = true) {
        if(goUp) {
            // play the next sound
            int stampPickup = (coinLastStep + 1) % coinTotalClips;
            coinLastStep = stampPickup;
            coinPlayIndex = stampPickup;
        }

        AudioManager.Instance.Play(CHANNEL, coinSoundPrefix + (coinPlayIndex + 1));
        playedLastTimestamp = Time.time;
    }

    IEnumerator PlaySecondCoinSound() {
        yield return new WaitForSeconds(0.1f);
        // goUp false skips the step, so the delayed sound repeats the clip just played.
        PlayCoinSound(false);
    }
}
