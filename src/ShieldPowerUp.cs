/*
 * Implements the Shield power-up as a bubble around the player's mesh that rescues the airplane
 * from collisions while active. Initialize loads the bubble, parents it to the mesh and hides its
 * renderer. HandlePowerUp shows it and stores the global game speed. A playerCollide event during
 * the effect switches the airplane to restoreAfterHit and eases game speed from slowdownGamespeed
 * back to the stored speed. StopPowerup hides the bubble and plays its bursts.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable 0219

/// <summary>
/// Shield power up.
/// </summary>
public class ShieldPowerUp : BasePowerUp {
   private bool debug = false;
   private Transform shield;
   private ParticleSystem[] burstParticles;
   private Renderer shieldRenderer;
   private Transform airplane;
   private float gameSpeedAtStartOfShield = 0.0f;
   
   private float slowdownDuration = 1f;
   private float slowdownGamespeed = 0.3f;

   public override void Initialize() {
      base.Initialize();

      GameObject shieldPrefab = (GameObject) Resources.Load("PowerUps/r_SoapBubble");
      if (shieldPrefab != null) {
         GameObject shieldInstance = (GameObject) Object.Instantiate(shieldPrefab);
         shield = shieldInstance.transform;

         // The renderer and all particle systems are looked up once here and reused by
         // SetShieldVisibility.
         shieldRenderer = shieldInstance.GetComponentInChildren<Renderer>();
         burstParticles = shieldInstance.GetComponentsInChildren<ParticleSystem>();

         if (shieldRenderer != null) {
            // deactivate by default
            shieldRenderer.enabled = false;
         }
      }

      if (playerController != null) {
         airplane = playerController.playerMeshTransform;
         if (airplane != null) {
            // Zero local offset and rotation with unit scale centre the bubble on the mesh, so it
            // follows the airplane.
            shield.parent = airplane;
            shield.localPosition = Vector3.zero;
            shield.localRotation = Quaternion.identity;
            shield.localScale = Vector3.one;
         }
      }

      isInit = true;
   }

   public override void NotifyWorldEvent(WorldEventType type, object sender, object customParam) {
      base.NotifyWorldEvent(type, sender, customParam);
      if (type == WorldEventType.playerCollide) {
         // A collision does not end the shield; it stays up until its duration passes.
         if (doEffect) {
            DoPowerupEffect();
         }
      }
   }

   public override void Reset() {
      base.Reset();
      if (shield != null) {
         WorldSpawnHelper.ResetFXComponents(shield.gameObject);
      }
   }

   #region powerup methods
   //Only needed for handling systems will retrieve this in the UI
   protected override void GetPowerUpAmount() {
      // The amount comes from the Mutiplier grade settings and, through GetPowerUpCooldownTime,
      // scales the shield's duration.
      switch (powerUpGrade) {
         case PowerUpGrades.Bronze:
            powerUpAmount = GlobalGameplaySettings.Values.PowerUp.Mutiplier.BronzeValue;
            break;

         case PowerUpGrades.Silver:
            powerUpAmount = GlobalGameplaySettings.Values.PowerUp.Mutiplier.SilverValue;
            break;

         case PowerUpGrades.Gold:
            powerUpAmount = GlobalGameplaySettings.Values.PowerUp.Mutiplier.GoldValue;
            break;
      }
   }

   protected override void GetPowerUpCooldownTime() {
      duration = GlobalGameplaySettings.Values.PowerUp.Shield.Duration;
      // With a Shield duration of 5 and an amount of 2, the shield lasts 10 speed-independent
      // seconds.
      duration *= powerUpAmount;
   }

   public override void HandlePowerUp() {
      base.HandlePowerUp();
      
      SetShieldVisibility(true);

      // Stored so ReviveAndSlowGame can return the game to the speed it had when the shield went
      // up.
      this.gameSpeedAtStartOfShield = GameSpeedController.globalGameSpeed;

      if (debug) {
         Jets.Log("Shield activated!");
      }
   }

   private void SetShieldVisibility(bool visible) {
      if (shield == null) {
         return;
      }
      if (shieldRenderer != null) {
         shieldRenderer.enabled = visible;
      }

      // Bursts play only on hide, so the bubble pops when the shield ends.
      if (visible == false) {
         foreach (ParticleSystem particle in burstParticles) {
            particle.Play();
         }
      }
   }

   public override void UpdateGameTime(float deltaGameTime, float speedIndipendantGameTime) {
      base.UpdateGameTime(deltaGameTime, speedIndipendantGameTime);
      // With debug on, the B key resets the airplane and drops the shield, or raises it when
      // inactive.
      if (debug) {
         if (doEffect) {
            if (Input.GetKeyDown(KeyCode.B)) {
               playerController.motionHandler.ResetAirplanePos();
               StopPowerup();
            }
         } else {
            if (Input.GetKeyDown(KeyCode.B)) {
               this.HandlePowerUp();
            }
         }
      }
   }

   protected override void StopPowerup() {
      base.StopPowerup();
      SetShieldVisibility(false);
      if (debug) {
         Jets.Log("Captian! The shields are down!");
      }
   }

   #endregion powerup methods
   #region effect
   public void DoPowerupEffect() {
      // Started on the PlayerController because a coroutine needs a MonoBehaviour host, which this
      // class is not.
      playerController.StartCoroutine(ReviveAndSlowGame());
   }

   IEnumerator ReviveAndSlowGame() {
      GameSpeedController speedController = GameplayAccesPoint.Instance.gameSpeedController;

      // wait for the animation to start
      yield return new WaitForEndOfFrame();

      // slow the gamespeed over a few seconds
      playerController.SwitchToState(AirplaneState.restoreAfterHit, 0.01f, true);
      float t = 0f;
      // t advances by scaled frame time; Mathf.Lerp clamps its factor, so the speed stays between
      // slowdownGamespeed and the stored speed.
      while (t < slowdownDuration) {
         speedController.SetGameSpeed(
                 Mathf.Lerp(slowdownGamespeed, gameSpeedAtStartOfShield, MathHelper.EaseInCubic(t / slowdownDuration, 0f, 1f, 1f)));
         t += Time.deltaTime;
         yield return null;
      }
      // The loop exits without applying the step where t reaches slowdownDuration, so the stored
      // speed is set explicitly here.
      speedController.SetGameSpeed(gameSpeedAtStartOfShield);
   }
   #endregion effect    
}
