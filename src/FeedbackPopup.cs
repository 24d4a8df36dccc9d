/*
 * Shows a feedback button with an optional info bubble that scales in and out with DOTween.
 * Pressing the button starts a screenshot-and-upload coroutine, shows a background, and switches
 * the bubble to a waiting message. OnScreenshotCompleted then hides the background and shrinks the
 * bubble.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackPopup : BasePopup
{
	private const string popupIndentifier = "FeedbackPopup";

	/// <summary>
	/// Private and never assigned in this class, so ForceClose always passes null to the delegate.
	/// </summary>
	private object callbackArg;

	#region Member variables
	// Popup components
	protected Text infoText				= null;
	protected GameObject infoBubble		= null;
	protected GameObject closeInfoBtn   = null;
	protected GameObject feedbackBtn    = null;
	protected GameObject background		= null;

	protected ClickedDelegate forceCloseDelegate = null;
	#endregion

	//------------------------------------------
	// Generic BasePopup interface
	//------------------------------------------
	public static FeedbackPopup Open(bool showInfo = false, ClickedDelegate forceCloseDelegate = null)
	{
		CreateNewPopup(popupIndentifier);

		FeedbackPopup popup = (FeedbackPopup)GetPopupById(popupIndentifier);
		if (popup != null)
		{
			// Set before ShowFeedbackPopup; ForceClose reads it later.
			popup.forceCloseDelegate = forceCloseDelegate;
			popup.ShowFeedbackPopup(showInfo);
		}

		return popup;
	}

	void Awake()
	{
		// Save references to the components
		GameObject goSelf = gameObject;

		infoText = UGuiHelper.GetComponentInChild<Text>(goSelf, "r_TxtPopupDescription");
		infoBubble = goSelf.FindChildByName("r_InfoBubble");

		// Set the text
		if (infoText != null)
		{
			// Initial bubble text; GiveFeedbackClicked replaces it with a waiting message that is
			// not restored.
			infoText.text = DictionaryManager.Instance.GetText("FeedbackButtonInfo");
		}

		feedbackBtn = goSelf.FindChildByName("r_BtnFeedback");
		background  = goSelf.FindChildByName("r_Background");

		// Kept hidden until an upload starts, then hidden again in OnScreenshotCompleted.
		background.SetActive(false);

		// Register for button events
		UGuiHelper.AddOnClickListener(infoBubble,    CloseInfoClicked,   "ButtonBlue");
		UGuiHelper.AddOnClickListener(feedbackBtn,   GiveFeedbackClicked, "ButtonBlue");
	}

	protected void ShowFeedbackPopup(bool withInfo)
	{
		if (infoBubble != null)
		{
			infoBubble.SetActive(withInfo);
		}

		// Play a scaling tween in if the window should be visible
		if (withInfo)
		{
			// The bubble starts at zero scale, then after a 0.5 s delay grows to full size over
			// 0.3 s with an OutBack overshoot.
			infoBubble.transform.localScale = Vector3.zero;
			infoBubble.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f);
		}
	}

	void CloseInfoClicked()
	{
		AudioManager.Instance.PlayAcceptButtonSound();

		// Play a scaling tween out
		DOTween.Kill(infoBubble.transform);
		infoBubble.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
	}

	void GiveFeedbackClicked()
	{
		AudioManager.Instance.PlayDeclineButtonSound();
		Jets.Log("Goto feedback website");

		// The helper's coroutine reports back through OnScreenshotCompleted.
		StartCoroutine( ScreenshotHelper.MakeScreenshotAndUpload(OnScreenshotCompleted) );


		background.SetActive(true);

		if (infoText != null)
		{
			infoText.text = "Collecting game session data please wait";
		}
		
		// Reopens the bubble with the waiting text, using the same 0.5 s delayed scale-in.
		ShowFeedbackPopup(true);
	}

	void OnScreenshotCompleted(bool succesfull, string errorMessage)
	{
		// Both result parameters are ignored, so success and failure end the same way.
		background.SetActive(false);

		// Play a scaling tween out
		CloseInfoClicked();
	}
	void Update ()
	{
	}

	protected override void ForceClose()
	{
		if (forceCloseDelegate != null)
			forceCloseDelegate(callbackArg);

		Close();
	}
	protected override void CleanPopup()
	{
		forceCloseDelegate = null;

		// Stops any running scale tween on the bubble when the popup is cleaned.
		DOTween.Kill(infoBubble.transform);
	}
}
