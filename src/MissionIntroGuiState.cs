/*
 * Shows a mission intro text that fades in after a second and out again. A click can skip the
 * intro only for mission types already shown once, and only after two seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MissionIntroGuiState : GuiState
{
	private CanvasGroup myGroup;
	private bool waitForSkipp = false;

	private float introStartTime;
	private float waitSecondsTillSkip = 2f;

	protected override void OnActivate ()
	{
		base.OnActivate ();
		myGroup = gameObject.GetComponent<CanvasGroup>();
		if (myGroup != null) 
		{
			myGroup.alpha = 0f;
		}
		SetVisible(false);
	}

	public void Show(string message, MissionType type)
	{
		introStartTime = Time.time;

		waitForSkipp = CheckPlayerPrefs(type);
		Jets.Log("Intro waitForSkipp "+waitForSkipp);

		StartCoroutine(ShowMessage(message));
	}

	internal void Hide()
	{
		waitForSkipp = false;
		SetVisible(false);
	}

	/// <summary>
	/// Returns whether the key "intro_" plus the type name already existed, then sets it, so the
	/// first call per type returns false and later calls return true.
	/// </summary>
	private bool CheckPlayerPrefs(MissionType type)
	{
		string key = "intro_"+type.ToString();
		bool exists = true;

		exists =PlayerPrefs.HasKey(key);
		if (Application.platform == RuntimePlatform.OSXEditor) 
		{
			Jets.Log("Saved to: "+Application.persistentDataPath);
		}

		PlayerPrefs.SetInt(key, 1); //Save not existence

		return exists;
	}

	/// <summary>
	/// Timeline after Show: one second hidden, a 0.5 second fade-in, full view until 3.5 seconds,
	/// then a 0.5 second fade-out; alpha ends at 0 but visibility stays set.
	/// </summary>
	private IEnumerator ShowMessage(string message)
	{
		Text messageText = gameObject.GetComponentInChildren<Text>();

		if (messageText != null)
		{
			messageText.text = message;
		}
		yield return new WaitForSeconds(1f);
		SetVisible(true);

		if (myGroup != null) 
		{
			myGroup.DOFade(1f, 0.5f);
		}
		yield return new WaitForSeconds(2.5f);
		if (myGroup != null) 
		{
			myGroup.DOFade(0f, 0.5f);
		}
	}

	private void Update()
	{
		//Wenn der Spieler irgendwo hinklickt
		if (waitForSkipp && Input.GetMouseButtonUp(0))
		{
			OnBtnSkip();
		}
	}

	private void OnBtnSkip()
	{
		MissionController instance = GameplayAccesPoint.Instance.missionController;
		if (instance != null) 
		{
			// Example: a click 1.5 seconds after Show only logs a warning; a click at 2.1 seconds
			// calls SkipIntro.
			if (Time.time - introStartTime > waitSecondsTillSkip) 
			{
				instance.SkipIntro ();
			} 
			else 
			{
				Jets.LogWarning (string.Format("You may not skip yet! ({0} > {1})", Time.time - introStartTime, waitSecondsTillSkip));
			}

		}
	}
}
