/*
 * Runs the in-game pause popup. Open shows it, plays the open animation and notifies audio of the
 * pause. Close plays the close animation and hides the popup 0.25 seconds later. The isClosing
 * flag, set by Close and cleared by Open, blocks repeated closes and button clicks while the close
 * animation plays. The buttons resume gameplay or, after a confirmation, reset the game and go to
 * the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePopupGuiState : GuiState
{
	private Animation popupAnim;
	private GameObject pauseContainer;

	private CanvasGroup canvas;

	private Button mainMenuButton;
	private Button continueButton;

	private bool isClosing = false;

	public override void Initialize()
	{
		base.Initialize();

		Debug.Log ("Initialize");
		// Stays hidden until Open is called, rather than appearing on state activation.
		SetVisibleOnActivate = false;
		SetVisible (false);

		pauseContainer = GameObject.Find ("r_PauseContainer");
		canvas = gameObject.GetComponent<CanvasGroup>();
		if (pauseContainer != null) 
		{
			popupAnim = pauseContainer.GetComponent<Animation> ();
			if(popupAnim == null)
				Jets.LogError("popupAnim == null");
		}
		else
			Jets.LogError("Could not find gameObject r_PauseContainer");

		UGuiHelper.AddOnClickListener (GameObject.Find ("r_MainMenuButton"), OnMainMenuClicked, "ButtonBlue", true);
		UGuiHelper.AddOnClickListener (GameObject.Find ("r_ContinueButton"), OnContinueClicked, "ButtonBlue", true);
	}

	public void GotoPreviousState ()
	{
		Close ();
	}

	public void Open ()
	{
		if (IsVisible)
			return;

		if(canvas != null)
			canvas.interactable = true;

		isClosing = false;
		SetVisible (true);
		if (popupAnim != null) {
			popupAnim.Stop ();
			popupAnim.Play ("Popup open");
		} else
			Jets.LogError ("Open :: popupAnim == null");
		CheckTransform ();

		AudioManager.Instance.NotifyPauseGame ();

		if (ApplicationGlobals.BetaInfo.betaEnabled) 
		{
			FeedbackPopup.Open (false);
		}
	}

	public void Close ()
	{
		if (!IsVisible || isClosing)
			return;


		if(canvas != null)
			canvas.interactable = false;

		isClosing = true;
		// Kept visible while the close animation plays; LateDeactivate hides it afterwards.
		SetVisible (true);
		if (popupAnim != null) {
			popupAnim.Stop ();
			popupAnim.Play ("Popup close");
		} else
			Jets.LogError ("Close :: popupAnim == null");
		
		AudioManager.Instance.NotifyResumeGame ();
		if (ApplicationGlobals.BetaInfo.betaEnabled) 
		{
			// With beta enabled, this also closes every popup registered with BasePopup.
			BasePopup.CloseCurrent ();
		}
		// Invoke finds LateDeactivate by name, so renaming that method breaks the delayed hide.
		Invoke ("LateDeactivate", 0.25f);
	}

	private void LateDeactivate ()
	{
		SetVisible (false);
	}

	private void CheckTransform ()
	{
		//Correction for sizeDelta after anim is played
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		if (rectTransform != null) {
			rectTransform.sizeDelta = new Vector2 (0, 0);
			rectTransform.anchoredPosition = Vector3.zero;
			Jets.Log ("Setting recttransform to size: 0, 0 and pos Vector3.zero. (" + gameObject.name + ")");
		}
	}
	private void OnMainMenuClicked ()
	{
		if (isClosing)
			return;
		ChoicePopup.OpenAcceptDeclinePopup (
			"DefaultQuit",
			"PopupPauseQuitMessage",
			OnMainMenuButtonAccept,
			null);
	}

	private void OnContinueClicked ()
	{
		if (isClosing)
			return;
		// Only resumes gameplay; this handler does not call Close itself.
		GameplayAccesPoint.Instance.jetsGameState.ResumeGameplay (true);
	}

	private void OnMainMenuButtonAccept (object callBackArg)
	{
		if (ApplicationGlobals.BetaInfo.betaEnabled) {
			BasePopup.CloseCurrent ();
		}
		GameplayAccesPoint.Instance.jetsGameState.ResetGame ();
		// Passes this object's name and an empty string as data to the main menu state.
		stateManager.SetStateWithData<MainMenuState> (name, string.Empty);
	}
}
