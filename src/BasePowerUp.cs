/*
 * Holds the shared timing, charge count and end-of-effect handling for a power-up, while
 * subclasses supply the amount, duration and effect. Initialize fills powerUpAmount and then
 * duration. HandlePowerUp arms a start-time sentinel and spends one charge. UpdateGameTime, called
 * each frame, records the start time on its first call and counts percentage down from 1 to 0.
 * Once the duration has passed it calls StopPowerup, which stops the power-up sound and switches
 * the HUD button off.
 */
using UnityEngine;

/// <summary>
/// Powerup base Class: implement your behavors in this one.
/// </summary>
public abstract class BasePowerUp {

   public int baseAmount;
   public int powerUpAmount;
   public bool isBusy = false;
   public bool isPassivePowerUp;
   public bool doEffect;
   private bool playCooldownSoundEffect;
   protected float duration;
   protected float durationTimeStamp = 0f;
   protected float percentage;
   protected bool isInit;
   protected HUDGuiState hudGuiState;
   protected PlayerController playerController;
   public PowerUpGrades powerUpGrade;

   public virtual void Initialize() {
      playerController = GameplayAccesPoint.Instance.playerController;
      // Amount is read before baseAmount copies it and before the cooldown is read, because a
      // subclass may scale duration by powerUpAmount.
      GetPowerUpAmount();
      baseAmount = powerUpAmount;
      GetPowerUpCooldownTime();
   }

   public virtual void Reset() {
      
   }

   protected abstract void GetPowerUpAmount();
   protected abstract void GetPowerUpCooldownTime();

   public virtual void HandlePowerUp() {
      AudioManager.Instance.StartPowerupSound();
      // -1 means the effect has started but has no timestamp yet; the next UpdateGameTime replaces
      // it with the current speed-independent time.
      durationTimeStamp = -1;
      DecreasePowerUp();

      doEffect = true;
   }

   protected virtual void StopPowerup() {
      percentage = 0f;
      durationTimeStamp = 0f;
      isBusy = false;
      playCooldownSoundEffect = true;
      CheckDoneAfterEffect();
      doEffect = false;
   }

   public virtual void UpdateGameTime(float deltaGameTime, float speedIndipendantGameTime) {
      if (isPassivePowerUp) {
         return;
      }
      if (doEffect) {
         if (durationTimeStamp == -1f) {
            durationTimeStamp = speedIndipendantGameTime;
         } else {
            float diff = speedIndipendantGameTime - durationTimeStamp;
            if (diff <= duration) {
               isBusy = true;
               // With duration 10 and diff 2.5, normalised is 0.25 and percentage is 0.75, the
               // fraction of the effect still left.
               float normalised = diff / duration;
               percentage = 1 - Mathf.Lerp(0, 1, normalised);
            } else {
               StopPowerup();
            }
         }
      }
   }

   public virtual float GetCooldownPercentage() {
      return percentage;
   }

   protected void DecreasePowerUp() {
      // The count stops at zero, so activating with no charges left does not make it negative.
      if (powerUpAmount > 0) {
         --powerUpAmount;
      }
   }
   
   protected void CheckDoneAfterEffect(){
      if (playCooldownSoundEffect) {
         AudioManager.Instance.StopPowerupSound();
         playCooldownSoundEffect = false;
         GameplayAccesPoint.Instance.jetsGameState.guiState.hud.SetPowerupButtonState(false);
      }
   }

   public virtual void NotifyWorldEvent(WorldEventType type, object sender, object customParam) {

   }
}
