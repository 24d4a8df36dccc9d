using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#pragma warning disable 0219

public class TapInputHandler {

   private PlayerController parent;
   private float swipeDistancePixels;
   private float secondTapDistancePixels;
   private float mouseDownTimeStamp = -1f;
   private Vector2 previousMouseUpPos = Vector2.zero;
   private Vector2 previousMouseDownPos = Vector2.zero;
   private float oldScaleFactor = 0f;
   private bool isActivated = false;
   private MissionController missionController;
   private GameSpeedController gameSpeedController;
   private Canvas canvas = null;
   private List<Rect> nonTouchLocations = new List<Rect>();

   public TapInputHandler(PlayerController parent) {
      this.parent = parent;

      swipeDistancePixels = InputHelper.GetIngameSwipeDistByDPI();
      // The second tap may land up to twice the swipe distance from the first release.
      secondTapDistancePixels = swipeDistancePixels * 2.0f;

      missionController = GameplayAccesPoint.Instance.missionController;
      gameSpeedController = GameplayAccesPoint.Instance.gameSpeedController;

      isActivated = true;
   }

   public void UpdateGameTime() {
      if (missionController.GetCurrentMissionState() != MissionFlowState.intro) {
         // Count is checked first so canvas is not read before it is found. The rects are rebuilt
         // whenever the canvas scale factor changes their screen positions.
         if (nonTouchLocations.Count == 0 || oldScaleFactor != canvas.scaleFactor) {
            CalculateNonTouchLocations();
         }
         if (CheckGameRunning()) {
            TestDoubleTapUnified();
         }
      }
   }

   private bool CheckGameRunning() {
      if (gameSpeedController != null) {
         return (gameSpeedController.IsPaused == false);
      }

      return false;
   }

   /// <summary>
   /// Unified up and down measuring. If mouse/finger is down 2x and not moving a lot, Boost!
   /// unified for all mobile platforms: Android/iOS
   /// </summary>
   private void TestDoubleTapUnified() {
     
      // -1 means idle, and a release opens the window. Within DoubleTapTime, a boost needs a press
      // that meets three conditions: it moved less than the swipe distance from the last press, is
      // outside the HUD rects, and lies within twice that distance of the release.
      if (mouseDownTimeStamp != -1) {
         //The case whene the second tap is not fast enough after the 1st tap
         float timeDiff = Time.realtimeSinceStartup - mouseDownTimeStamp;
         if (timeDiff > GlobalGameplaySettings.Values.Input.DoubleTapTime) {
            mouseDownTimeStamp = -1;
         } else if (Input.GetMouseButtonDown(0)) {
            bool firstTapDownAllowed = true;
            Vector2 mousePos = Input.mousePosition;

            Vector2 dist = mousePos - previousMouseDownPos;
            // Compared per axis against the previous press, not the release.
            firstTapDownAllowed = Mathf.Abs(dist.x) < swipeDistancePixels && Mathf.Abs(dist.y) < swipeDistancePixels;

            if (firstTapDownAllowed) {                       
               Vector3 mousePos3D = mousePos;

               foreach (Rect r in nonTouchLocations) {
                  if (r.Contains(mousePos3D)) {
                     firstTapDownAllowed = false;
                     break;
                  }
               }

               if (firstTapDownAllowed) {
                  //make sure the second tap is close to the first one
                  Vector2 diff = mousePos - previousMouseUpPos;
                  if (Mathf.Abs(diff.x) < secondTapDistancePixels && Mathf.Abs(diff.y) < secondTapDistancePixels) {
                     HandleBoost();
                     mouseDownTimeStamp = -1;                     
                  }                              
               }
            }
            // Stored on every press inside the window, so the next press is compared to this one.
            previousMouseDownPos = mousePos;
         }
         else if (Input.GetMouseButtonUp(0)) {
            // we are waiting for the second tap                              
            StartDoubleTap();            
         }
      } else {
         //This is the first tap, start registering for double tap and see what sticks
         if (Input.GetMouseButtonUp(0)) {
            StartDoubleTap();
         }
      }

      // Keyboard shortcuts work regardless of tap state: LeftControl boosts and LeftAlt adds a
      // booster.
      if (Input.GetKeyDown(KeyCode.LeftControl)) {
         HandleBoost();
      } else if (Input.GetKeyDown(KeyCode.LeftAlt)) {
         GameplayAccesPoint.Instance.playerController.boosterHandler.IncreaseBoosters(PickupClassification.speedBooster);
      }
   }

   private void StartDoubleTap(){
      mouseDownTimeStamp = Time.realtimeSinceStartup;
      previousMouseUpPos = Input.mousePosition;
   }

   private void HandleBoost() {
      //try to boost
      parent.boosterHandler.UseBooster();
   }

   /// <summary>
   /// Calculate in which locations touch is not allowed. usually because a button is there
   /// </summary>
   private void CalculateNonTouchLocations() {
      // A filled list is cleared and rebuilt through one recursive call. If the HUD object is not
      // found, the list stays empty and the rebuild is retried every frame.
      if (nonTouchLocations.Count == 0) {

         GameObject hudGuiObj = GameObject.Find("HUDGuiState");
         if (hudGuiObj != null) {

            canvas = GameObject.Find("r_UIRoot").GetComponent<Canvas>();
            oldScaleFactor = canvas.scaleFactor;

            RectTransform[] rectTransforms = {
               UGuiHelper.GetComponentInChild<RectTransform>(hudGuiObj, "r_PowerupButtonContainer"),
               UGuiHelper.GetComponentInChild<RectTransform>(hudGuiObj, "r_P1Container"),
               UGuiHelper.GetComponentInChild<RectTransform>(hudGuiObj, "r_P2Container"),
               UGuiHelper.GetComponentInChild<RectTransform>(hudGuiObj, "r_PauseButton")
            };

            if (rectTransforms != null) {
               foreach (RectTransform rectTransform in rectTransforms) {
                  if (rectTransform == null || !rectTransform.gameObject.activeSelf) {
                     continue;
                  }
                  nonTouchLocations.Add(UGuiHelper.GetScreenSpaceRect(rectTransform));
               }
            }
         }
      } else {
         nonTouchLocations.Clear();
         CalculateNonTouchLocations();
      }
   }
}
