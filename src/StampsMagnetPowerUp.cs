/*
 * Implements the stamp magnet power-up. While its effect runs, blue stamps and wings ahead of the
 * airplane are pulled toward it on x and y. A vacuum visual on the airplane scales up on start and
 * down on stop. World events keep the list of attractable pickups current: enabling adds stampBlue
 * and wing pickups, and disabling removes them with their cached start position. Scaling runs on
 * real time in UpdateVacuumScale, which keeps running after the effect ends so the shrink can
 * finish and hide the visual.
 */
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 0219

/// <summary>
/// Magnet power up.
/// </summary>
public class StampsMagnetPowerUp : BasePowerUp {
    
   private Vector3 targetScale = Vector3.zero;
   private float attractRange = 15f;
   private float scaleUpSpeed = 1.5f;
   private float scaleDownSpeed = 1f;
   private float scaleSpeed;
   /// <summary>
   /// Real-time start of the current scale animation; scaleSpeed is the fraction of the full scale
   /// change covered per real second.
   /// </summary>
   private float lerpTimeStamp;
   private bool updateScale;
   private bool scaleDown;
   private Vector3 startScale;
   private Transform airplane;
   private Transform magnetVisual;
   private AirplaneMotionHandler motionHandler;
   private List<GameObject> attractableItems = new List<GameObject>();
   private Dictionary<int, Vector3> itemStartPos = new Dictionary<int, Vector3>();

   public override void Initialize() {
      base.Initialize();

      motionHandler = playerController.motionHandler;
      airplane = motionHandler.airplaneTransform;

      CreateVisual();
   }

   #region powerup methods

   protected override void GetPowerUpAmount() {
      switch (powerUpGrade) {
         case PowerUpGrades.Bronze:
            powerUpAmount = GlobalGameplaySettings.Values.PowerUp.StampsMagnet.BronzeValue;
            break;

         case PowerUpGrades.Silver:
            powerUpAmount = GlobalGameplaySettings.Values.PowerUp.StampsMagnet.SilverValue;
            break;

         case PowerUpGrades.Gold:
            powerUpAmount = GlobalGameplaySettings.Values.PowerUp.StampsMagnet.GoldValue;
            break;
      }
   }

   protected override void GetPowerUpCooldownTime() {
      duration = GlobalGameplaySettings.Values.PowerUp.StampsMagnet.Duration;
   }

   public override void HandlePowerUp() {
      base.HandlePowerUp();
      
      //Create visual Magnet radius
      if (magnetVisual == null) {
         CreateVisual();
      }

      startScale = Vector3.zero;
      targetScale = Vector3.one;
      scaleDown = false;

      // At scaleUpSpeed 1.5 the visual reaches full scale about 0.67 real seconds after
      // activation.
      lerpTimeStamp = Time.realtimeSinceStartup;
      scaleSpeed = scaleUpSpeed;
      updateScale = true;

      SetVisualsState(true);
   }

   protected override void StopPowerup() {
      base.StopPowerup();
      
      startScale = Vector3.one;
      targetScale = Vector3.zero;
      scaleDown = true;
      
      lerpTimeStamp = Time.realtimeSinceStartup;
      // At scaleDownSpeed 1 the shrink takes one real second, after which UpdateVacuumScale hides
      // the visual.
      scaleSpeed = scaleDownSpeed;
      updateScale = true;
   }

   public override void NotifyWorldEvent(WorldEventType type, object sender, object customParam) {
      base.NotifyWorldEvent(type, sender, customParam);

      if (sender == null) {
         return;
      }
      GameObject gameObject = sender as GameObject;

      if (type == WorldEventType.worldObjectEnabled) {
         ResourcePickupInfo pickupInfo = gameObject.GetComponent<ResourcePickupInfo>();
         if (pickupInfo != null) {
            if (pickupInfo.classification == PickupClassification.stampBlue || pickupInfo.classification == PickupClassification.wing) {
               attractableItems.Add(gameObject);
            }
         }
      }

      if (type == WorldEventType.worldObjectDisabled) {
         if (attractableItems.Contains(gameObject)) {
            attractableItems.Remove(gameObject);
         }
         // Start positions are keyed by instance id and dropped here, so an object that is enabled
         // again gets a fresh start position.
         int id = gameObject.GetInstanceID();
         if (itemStartPos.ContainsKey(id)) {
            itemStartPos.Remove(id);
         }
      }
   }

   public override void UpdateGameTime(float deltaGameTime, float speedIndipendantGameTime) {
      base.UpdateGameTime(deltaGameTime, speedIndipendantGameTime);

      // Runs before the doEffect check, so the shrink started by StopPowerup keeps animating after
      // the effect ends.
      UpdateVacuumScale();

      if (doEffect == false) {
         return;
      }

      if (motionHandler == null) {
         Jets.LogWarning("Airplane Object could not be found! Aborting powerup handling!");
         return;
      }

      if (attractableItems.Count > 0) {
         Vector3 airplanePos = motionHandler.airplaneTransform.position;

         foreach (GameObject gameObject in attractableItems) {
            int id = gameObject.GetInstanceID();
            // The first position seen during the effect is kept, so each frame lerps from that
            // fixed point rather than from the position already moved.
            if (itemStartPos.ContainsKey(id) == false) {
               itemStartPos.Add(id, gameObject.transform.position);
            }

            Vector3 itemPos = itemStartPos[id];

            // Only the z gap counts: items behind the airplane or 15 or more units ahead are left
            // alone. For an item 7.5 units ahead, EaseOutQ is given 0.5.
            float distance = itemPos.z - airplanePos.z;
            if (distance < attractRange && distance > 0) {
               float progress = 1 - MathHelper.EaseOutQ((distance / attractRange), 0, 1, 1);
               // z stays at its start value, so the item keeps its place along the track and only
               // its x and y move toward the airplane.
               Vector3 pos = new Vector3(Mathf.Lerp(itemPos.x, airplanePos.x, progress), Mathf.Lerp(itemPos.y, airplanePos.y, progress), itemPos.z);
               gameObject.transform.position = pos;
            }
         }
      }
   }

   #endregion powerup methods

   private void UpdateVacuumScale() {
      if (updateScale == false) {
         return;
      }
      
      // Vector3.Lerp clamps, so values above 1 hold the target scale.
      float percentage = (Time.realtimeSinceStartup - lerpTimeStamp) * scaleSpeed;
      if (magnetVisual != null) {
         magnetVisual.localScale = Vector3.Lerp(startScale, targetScale, percentage);
      }
      
      if (percentage >= 1.0f) {
         if (scaleDown) {
            //Do visuals switch off etc here after powerup is done
            SetVisualsState(false);
         }
         updateScale = false;
         // Reset puts the local scale back to one; after a shrink the visual is already inactive,
         // so it is ready for the next activation.
         Reset();
      }
   }

   private void SetVisualsState(bool state) {
      if (magnetVisual != null) {
         magnetVisual.gameObject.SetActive(state);
         ParticleSystem particleSystem = magnetVisual.GetComponentInChildren<ParticleSystem>();
         if (particleSystem != null) {
            if (state) {
               particleSystem.Play(true);
            } else {
               particleSystem.Clear(true);
               particleSystem.Stop(true);
            }
         }
      }
   }

   private void CreateVisual() {
    
      GameObject prefab = (GameObject) Resources.Load("PowerUps/r_VacuumVisual");
      if (prefab == null) {
         Jets.LogWarning("The resource you where loading retuned null!");
         return;
      }

      GameObject instance = Object.Instantiate(prefab) as GameObject;
      magnetVisual = instance.transform;
      magnetVisual.parent = airplane;
      // Placed at the airplane's position and rotation, then hidden until the first activation.
      magnetVisual.position = airplane.position;
      magnetVisual.rotation = airplane.rotation;

      // HandlePowerUp and StopPowerup overwrite this prefab scale before any scaling uses it.
      startScale = magnetVisual.localScale;

      SetVisualsState(false);
   }

   public override void Reset() {
      base.Reset();
      if (magnetVisual != null) {
         magnetVisual.localScale = Vector3.one;
      }
   }
}
