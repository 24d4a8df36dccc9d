#pragma warning disable 0168
using UnityEngine;

/// <summary>
/// Airplane audio handler
/// </summary>
public class AirplaneAudioHandler {

   private bool isPlayingStalling;
   private AudioClipData stallingclipData;
   private AudioManager audioManager;

   public void Initialize() {
      audioManager = AudioManager.Instance;
   }

   /// <summary>
   /// Sound FX played as the jammers are activated
   /// </summary>
   public void PlayDashSound(bool forward) {
      if (forward) {               
         audioManager.Play(AudioChannelIDX.GameSceneFX, "SpeedUpPlane", 1);
      } else {
         audioManager.Play(AudioChannelIDX.GameSceneFX, "SlowdownPlane", 1);
      }
   }

   public void PlayAirplaneSwoosh(string soundEffectName) {
      // Random pitch between 0.6 and 1.2 keeps repeated swooshes from sounding identical.
      audioManager.Play(AudioChannelIDX.GameSceneFX, soundEffectName, 1, false, 0, Random.Range(0.6f, 1.2f));
   }

   /// <summary>
   /// Sound FX played on Jetpack low
   /// </summary>
   public void PlayStalling() {
      // The looping alarm starts once. The flag prevents stacked loops and lets StopStalling stop
      // the stored clip.
      if (!isPlayingStalling) {
         stallingclipData = audioManager.Play(AudioChannelIDX.GameSceneFX, "EnergyLowStallingAlarm", 0.8f, true);
         isPlayingStalling = true;
         // Called after the flag is set, because PlayGoDownAlarm plays only while stalling.
         PlayGoDownAlarm();
      }
   }

   public void StopStalling() {
      if (isPlayingStalling) {
         stallingclipData.Stop();
         isPlayingStalling = false;
      }
   }

   /// <summary>
   /// Notify the player to end his boosting, too low in dangerous zone
   /// </summary>
   public void PlayNotifyGoDown() {
      audioManager.Play(AudioChannelIDX.GameSceneFX, "FlyLowerAlarm");
   }

   public void PlayGoDownAlarm() {
      if (isPlayingStalling) {
         audioManager.Play(AudioChannelIDX.GameSceneFX, "EnergyLowAlarm");
      }
   }
}
