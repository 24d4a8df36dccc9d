/*
 * Counts the player's boosters, clamped between zero and MaxBoosters, and spends one when the
 * player boosts. A pickup adds one booster, or three for speedBoosterSpecial. UseBooster refuses
 * unless boosting is allowed, the airplane is flying normally or invulnerably and no boost FX is
 * running. It then applies the boost, counts it in the session, and fires the sound, the camera
 * FOV reset and a world event.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterHandler {
   private PlayerController parent;
   private List<GameObject> liveRibbons;

   public int Boosters = 1;
   public int MaxBoosters = 1;
   public bool boostAllowed = true;

   public BoosterHandler(PlayerController parent) {
      this.parent = parent;
   }

   public void DecreaseBoosters() {
      Boosters -= 1;
      CheckBoosters();
   }

   public void IncreaseBoosters(PickupClassification classification) {
      int oldBoosterCount = Boosters;
      int pickupUpvalue = 1;
      if (classification == PickupClassification.speedBoosterSpecial) {
         pickupUpvalue = 3;
      }
      
      Boosters += pickupUpvalue;
      CheckBoosters();

      // With MaxBoosters 1 and Boosters already 1, a special pickup makes 4, which clamps back to
      // 1, so no FX plays.
      if (Boosters > oldBoosterCount) {
         parent.fxHandler.ApplyAddBoosterFX();
      }
   }

   public bool UseBooster() {
      
      if (boostAllowed) {
         if (parent == null) {
            return false;
         }

         if (parent.currentState != AirplaneState.flyingInvulnerable && parent.currentState != AirplaneState.flyingNormal) {
            // only allow boosting in normal or invulnerable state
            return false;
         }

         if (parent.fxHandler.CheckBoostFXBusy()) {
            // only allow new boosts when not busy
            return false;
         }

         int oldBoosterCount = Boosters;
         this.DecreaseBoosters();

         // At zero boosters the decrement clamps back to zero, so the count does not drop and no
         // boost happens.
         if (Boosters < oldBoosterCount) {
            parent.motionHandler.ConsumeBooster();

            //add this to game session
            GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.boostsUsed++;
            AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "JetBoost", 0.5f, false, 0f, 1f);
            GameplayAccesPoint.Instance.cameraController.fovTimeStamp = 0.0f;
            GameplayAccesPoint.Instance.worldEventController.NotifyWorldEvent(WorldEventType.boosterUsed, this);

            return true;
         }
      }

      return false;
   }

   private void CheckBoosters() {
      Boosters = Mathf.Clamp(Boosters, 0, MaxBoosters);
   }
}
