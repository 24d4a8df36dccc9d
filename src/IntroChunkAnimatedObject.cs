/*
 * Plays intro animations on request. StartPlaying waits the optional delay, then goes through
 * every Animation on this object and its children. Each one plays the clip matching
 * animationClipName, or its first available clip once when that name is empty or "default".
 */
using UnityEngine;
using System.Collections;

public class IntroChunkAnimatedObject : MonoBehaviour {

	//public variables
	public float delay = 0; 
	public string animationClipName = "default";

	// Use this for initialization
	void Start () {
	}
	
	public void StartPlaying() {
		StartCoroutine(StartPlayingDelayed());
	}
	
	IEnumerator StartPlayingDelayed() {
		if(delay>0) yield return new WaitForSeconds(delay);
		Animation[] animations = GetComponentsInChildren<Animation>();
		foreach(Animation a in animations) {
			if(!string.IsNullOrEmpty(this.animationClipName) && this.animationClipName != "default") {
				AnimationHelper.PlayAnimationByPartialName(a,this.animationClipName,1f,PlayMode.StopSameLayer);
			}
			else{
				AnimationHelper.PlayFirstAvailableAnimation(a,WrapMode.Once);
			}
		}
	}
}
