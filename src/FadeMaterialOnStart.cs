/*
 * After a 0.2 s delay, finds the scene object named r_WhiteFade and tweens its material alpha to
 * zero over half a second with DOTween.
 */
using DG.Tweening;
using UnityEngine;

public class FadeMaterialOnStart : MonoBehaviour 
{
	private float delay = 0.2f;
	private float fadeDuration = 0.5f;

	void Start()
	{
		Invoke("StartWhiteFade", delay);
	}
	
	private void StartWhiteFade()
	{
		GameObject go = GameObject.Find("r_WhiteFade");
		if(go != null && go.renderer != null)
		{
			go.renderer.material.DOFade(0, fadeDuration);
		}
	}
}
