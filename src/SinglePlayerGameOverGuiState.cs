using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result screen after a single-player game: the mission score, then the shared currency and XP
/// animations, then Main menu or Play again with the same choices.
/// </summary>
public class SinglePlayerGameOverGuiState : BaseGameOverGuiState
{
	private Text header;

	private Text scoreTxt;

	private RectTransform scoreRect;

	public override void Initialize()
	{
		base.Initialize();
		header = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtHeader");
		scoreTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtScore");
		scoreRect = UGuiHelper.GetComponentInChild<RectTransform>(myGo, "r_ScoreResult");
		UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnMainMenu", MainMenuPressed, "ButtonBlue");
		UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnPlayAgain", PlayAgainPressed, "ButtonBlue");
		InitSharedUI();
	}

	public override void Open()
	{
		base.Open();
		InitSharedUI();
		StartCoroutine(AnimateScreenFlow());
	}

	/// <summary>
	/// Score, currency, bottom container with the XP bar, and the buttons last.
	/// </summary>
	private IEnumerator AnimateScreenFlow()
	{
		MissionType missionType = gameSessionDataController.playerGameSession.missionType;
		int score = gameSessionDataController.playerGameSession.missionCurrentScore;
		if (header != null)
		{
			header.text = DictionaryManager.Instance.GetText("GameOverMenuHeaderDone");
		}
		if (scoreRect != null)
		{
			HideUnnessaryScoreIcons(scoreRect.gameObject, missionType);
		}
		if (scoreTxt != null)
		{
			int scoreInAnim = 0;
			DOTween.To(() => scoreInAnim, (value) => SetAnimScore(value, missionType, scoreTxt, ref scoreInAnim), score, 0.75f);
			yield return new WaitForSeconds(0.5f);
			if (scoreRect != null)
			{
				scoreRect.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.35f);
			}
		}
		yield return StartCoroutine(AnimateCurrencyScores());
		yield return StartCoroutine(AnimateBottomContainer());
		yield return StartCoroutine(AnimateBottomButtons());
	}

	private void MainMenuPressed()
	{
		GoToMainMenu();
	}

	/// <summary>
	/// Back to the set-up with the choices of the game just played.
	/// </summary>
	private void PlayAgainPressed()
	{
		GameSetupChoices choices = new GameSetupChoices();
		choices.menuChoices = dataManager.menuChoices;
		GoToGameSetup(choices);
	}
}
