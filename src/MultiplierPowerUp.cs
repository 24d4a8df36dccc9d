/*
 * Implements the Multiplier power-up. While its effect runs, it sets the stamp score handler's
 * powerUpMultiplier to multiplierValue and swaps the texture on the blue stamp pickups' materials.
 * On stop it restores multiplierBase and the normal texture. Materials are gathered once in
 * Initialize from the level's stampBlue pickups, so only the materials found then are re-textured.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// the multiplier just multiplies the grade of our score multiplier.
/// This is in global multiplier that is added to the total multiplier.
/// WE don't consume pickups in this powerup!.
/// </summary>
public class MultiplierPowerUp : BasePowerUp {

   private int multiplierBase = 1;
   private int multiplierValue = 10;
   private List<Material> stampMaterials = new List<Material>();
   
   public override void Initialize() {
      base.Initialize();

      FindPickupStampMaterials();
   }

   public override void Reset() {
      base.Reset();
      
      SetPickupStampTexture(false);
   }

   protected override void GetPowerUpAmount() {
      // A grade other than these three leaves powerUpAmount unchanged.
      switch (powerUpGrade){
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
      duration = GlobalGameplaySettings.Values.PowerUp.Mutiplier.Duration;
   }

   public override void HandlePowerUp() {
      base.HandlePowerUp();

      GameplayAccesPoint.Instance.gameSessionDataController.stampsScoreDataHandler.powerUpMultiplier = multiplierValue;
      SetPickupStampTexture(true);
   }

   protected override void StopPowerup() {
      base.StopPowerup();

      GameplayAccesPoint.Instance.gameSessionDataController.stampsScoreDataHandler.powerUpMultiplier = multiplierBase;
      SetPickupStampTexture(false);
   }

   private void SetPickupStampTexture(bool state) {
    
      string path = "Textures/PowerUps/Multiplier/r_Stamps";
     
      // The active state loads the same path with a suffix appended; the inactive state loads the
      // base path.
      if (state) {
         path += "2X";
      }

      Texture2D texture2D = (Texture2D) Resources.Load(path, typeof(Texture2D));
      // A missing texture is only logged, and the loop still assigns the null result to every
      // material.
      if (texture2D == null) {
         Jets.LogError(path + " does not exist");
      }

      foreach (Material material in stampMaterials) {
         // Materials destroyed since they were collected compare equal to null in Unity and are
         // skipped.
         if (material == null) {
            continue;
         }
         material.SetTexture("_MainTex", texture2D);
      }
   }

   private void FindPickupStampMaterials() {
      LevelDescriptor levelDescriptor = LevelDescriptor.FindOrCreate();
      if (levelDescriptor == null) {
         return;
      }
      
      AddMaterials(levelDescriptor.GetPickupsByClassifications(PickupClassification.stampBlue));
   }

   private void AddMaterials(GameObject[] gameObjects) {

      // A level with no blue stamps collects no materials, so later texture swaps do nothing.
      if (gameObjects == null || gameObjects.Length == 0) {
         return;
      }
      
      foreach (GameObject gameObject in gameObjects) {
         Material[] materials = MaterialHelper.GetAllMaterials(gameObject);
         if (materials == null || materials.Length == 0) {
            continue;
         }
         
         stampMaterials.AddRange(materials);
      }
   }
}
