/*
 * Creates and drives the single power-up chosen for the session. Initialize reads the type from
 * the player's game session and fixes the grade at Bronze. It then creates the matching
 * BasePowerUp subclass by reflection from powerupTypeTable and initializes it. Later calls pass
 * frame updates, activation, reset and world events on to it, and each one does nothing when no
 * power-up was created, as with PowerUpTypes.None.
 */
using System;
using System.Collections.Generic;

public class PowerUpHandler {

   public PowerUpTypes PowerUpType;
   public PowerUpGrades PowerUpGrade;
   private bool isInit;

   public BasePowerUp activePowerUp;

   /// <summary>
   /// Each supported type maps to its class; a type not listed here makes the dictionary indexer in
   /// SetPowerUpValues throw KeyNotFoundException.
   /// </summary>
   private Dictionary<PowerUpTypes, Type> powerupTypeTable = new Dictionary<PowerUpTypes, Type> {
      {PowerUpTypes.Multiplier, typeof(MultiplierPowerUp)},
      {PowerUpTypes.Shield, typeof(ShieldPowerUp)},
      {PowerUpTypes.CoinMagnet, typeof(StampsMagnetPowerUp)},
   };

   public void Initialize() {
      GameSessionDataController gameSessionDataController = GameplayAccesPoint.Instance.gameSessionDataController;
      if (gameSessionDataController != null && gameSessionDataController.playerGameSession != null) {
         PowerUpType = gameSessionDataController.playerGameSession.powerupType;
      }
      // The grade is set before SetPowerUpValues because the power-up's Initialize reads it to
      // pick its amount.
      PowerUpGrade = PowerUpGrades.Bronze;
      SetPowerUpValues();
      isInit = true;
   }

   public void UpdateGameTime(float deltaGameTime, float speedIndipendantGameTime) {

      if (isInit && activePowerUp != null) {
         activePowerUp.UpdateGameTime(deltaGameTime, speedIndipendantGameTime);
      }
   }

   private void SetPowerUpValues() {
      if (PowerUpType == PowerUpTypes.None) {
         return;
      }
      //Instantiate powerup according to type we set
      activePowerUp = (BasePowerUp) ReflectionsHelper.CreateInstance(powerupTypeTable[PowerUpType]);

      //Set upgrade grade according to player upgrades
      activePowerUp.powerUpGrade = PowerUpGrade;

      //Set base values for current powerup: Amount, cooldown etc
      activePowerUp.Initialize();
   }

   /// <summary>
   /// Handle the powerup logic in this Method.
   /// ui state, number of powerups, refresh rate etc..
   /// </summary>
   public void HandlePowerUp() {
      if (activePowerUp != null) {
         activePowerUp.HandlePowerUp();
         // A use is sent to analytics on every call while a power-up exists, even when no charge
         // remained.
         AnalyticsHelper.HandlePowerUp(PowerUpType, AnalyticState.Use);
      }
   }

   public void Reset() {
      if (activePowerUp != null) {
         activePowerUp.Reset();
      }
   }

   internal void NotifyWorldEvent(WorldEventType type, object sender, object customParam) {
      if (activePowerUp != null) {
         activePowerUp.NotifyWorldEvent(type, sender, customParam);
      }   
   }
}
