/*
 * Puts a lock icon on a mission carousel item and sets it to locked, unlocked or animated
 * unlocking. The icon is looked up as a child named "r_Lock". If none is found, a prefab is loaded
 * from Resources and instantiated under the item at 80% scale. A missing prefab logs an error and
 * returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class GameSetupUIHelper {

	public static void SetLockIconToCarouselItem(GameObject carouselItem, MissionLockedIconState state){
		if (carouselItem == null) { return;}

		RectTransform iconLocked = UGuiHelper.GetComponentInChild<RectTransform>(carouselItem, "r_Lock");
		if (iconLocked == null) {
			GameObject lockPrefab = Resources.Load<GameObject>("GameFlow/States/Shared/GameSetupGuiState/MissionUnlockElement");
			if(lockPrefab == null){
				Jets.LogError("SetLockIconToCarouselItem: path could not be loaded!");
				return;
			}
			GameObject lockIconObject = UnityEngine.Object.Instantiate(lockPrefab,Vector3.zero, Quaternion.identity) as GameObject;
		    // Giving the instance this name lets the name lookup above find it on later calls, so
		    // repeated calls reuse one icon.
		    lockIconObject.name = "r_Lock";
			iconLocked = lockIconObject.GetComponent<RectTransform>();
			iconLocked.SetParent(carouselItem.transform, false);
			iconLocked.localPosition = Vector2.zero;
			iconLocked.localScale = Vector3.one * 0.8f;
		}
		Animation lockAnim = GameObjectHelper.GetComponentInChildren<Animation>(iconLocked.gameObject, true);
		if (lockAnim != null) {
			lockAnim.playAutomatically = false;
			// The unlocked state hides the icon but still starts the open clip. Only
			// animateUnlocked plays the unlock sound. Any other state value leaves the icon
			// untouched.
			if(state == MissionLockedIconState.unlocked){
				iconLocked.gameObject.SetActive(false);
				AnimationHelper.PlayAnimationByPartialName(lockAnim, "MissionLock_Open", 1, PlayMode.StopSameLayer);
			} else if(state == MissionLockedIconState.locked){
				iconLocked.gameObject.SetActive(true);
				AnimationHelper.PlayAnimationByPartialName(lockAnim, "MissionLock_Closed", 1, PlayMode.StopSameLayer);
			} else if(state == MissionLockedIconState.animateUnlocked){
				iconLocked.gameObject.SetActive(true);
				AnimationHelper.PlayAnimationByPartialName(lockAnim, "MissionLock_OpenAnim", 1, PlayMode.StopSameLayer);
				AudioManager.Instance.PlayUnlockSound(0);
			}
		} else {
			Jets.LogError("Crap!");
		}
	}
}
