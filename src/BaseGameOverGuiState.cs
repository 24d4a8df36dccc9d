/*
 * Runs the end-of-match screen. Initialize binds the named child UI, the confetti objects and an
 * unlock overlay, then leaves the screen hidden. Open plays the intro animation, records the
 * player's current stamps and diamonds in startupStamps and startupWings, and starts saving the
 * session with OnSavegameComplete as the callback. AnimateCurrencyScores counts the match's stamps
 * and then its wings up from zero and rolls the top currency bar on from those recorded totals.
 * AnimateBottomContainer waits for the save callback before it fills the XP bar and the next-level
 * text, and AnimateBottomButtons then fades the buttons in.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseGameOverGuiState : GuiState
{
	protected GameObject myGo;

	protected UserDataManager dataManager;
	
	protected GameSessionDataController gameSessionDataController;

	protected GameSessionData playerGameSession;

	protected GameSessionData opponentGameSession;

	/// <summary>
	/// Set by Open just before the save request and cleared by OnSavegameComplete;
	/// AnimateBottomContainer spins on it so the XP bar only starts once the rewarded wings are
	/// known.
	/// </summary>
	protected bool waitingForUserdata;
	
	protected Text currencybarWings;

	protected Text currencybarStamps;

	protected UIExperienceBar xpBar;

	protected RectTransform xpBarRect;
	
	protected RectTransform bottomContainer;
	
	protected CanvasGroup bottomButtons;

	protected RectTransform currencyScore;

	protected Text txtScoreStamps;

	protected Text txtScoreWings;

	/// <summary>
	/// Filled by the level check in AnimateBottomContainer and copied into the game setup choices
	/// by GoToGameSetup; MissionType.undefined when nothing was unlocked.
	/// </summary>
	protected MissionType userUnlockedNewMission;
	
	private UnlockOverlayGuiState unlockGuiState;

	// Confetti stuff...
	protected float particlesUIScalar;
	private ParticleLayer particleLayer;
	private ParticleSystem confettiParticles;
	private ParticleCamera confettiCamera;

	protected Text txtNextLevelMessage;

	/// <summary>
	/// Wing rewards from a successful save; stays null until then and is handed to the XP bar by
	/// AnimateBottomContainer.
	/// </summary>
	private int[] wingsRewarded;

	/// <summary>
	/// Running currency totals: recorded in Open, then raised after each counted increment so the
	/// next top-bar tween starts where the previous one ended.
	/// </summary>
	private int startupWings;

	private int startupStamps;

	private GameObject loader;

	public override void Initialize()
	{
		base.Initialize();

		myGo = this.gameObject;
		// The loader is optional and is only shown while the save request started by Open is
		// pending.
		this.loader = GameObjectHelper.FindChildByName(myGo, "r_Loader");
		if(loader != null) 
			loader.SetActive(false);

		dataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		gameSessionDataController = GameplayAccesPoint.Instance.gameSessionDataController;
		
		// find ui elements
		currencybarWings = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtDiamonds");
		currencybarStamps = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtStamps");
		txtNextLevelMessage = UGuiHelper.GetComponentInChild<Text>(myGo, "r_NextLevelMessage");
		
		xpBar = this.gameObject.GetComponentInChildren<UIExperienceBar>();
		if(xpBar != null)
		{
			xpBarRect = xpBar.GetComponent<RectTransform>();
		}

		bottomContainer = UGuiHelper.GetComponentInChild<RectTransform>(this.gameObject, "r_BottomContainer");
		currencyScore = UGuiHelper.GetComponentInChild<RectTransform>(this.gameObject, "r_CurrencyScore");
		if (currencyScore != null)
		{
			txtScoreStamps = UGuiHelper.GetComponentInChild<Text>(currencyScore.gameObject, "r_TxtScoreStamps");
			txtScoreWings = UGuiHelper.GetComponentInChild<Text>(currencyScore.gameObject, "r_TxtScoreWings");
		}

		bottomButtons = UGuiHelper.GetComponentInChild<CanvasGroup>(this.gameObject, "r_BottomButtons");
		if (bottomButtons != null)
		{
			// The buttons start invisible and ignore input until AnimateBottomButtons fades them
			// in.
			bottomButtons.alpha = 0.0f;
			bottomButtons.interactable = false;
			bottomButtons.blocksRaycasts = false;
		}
	
		// The overlay is passed to the XP bar in AnimateBottomContainer.
		unlockGuiState = CreateChildState(typeof(UnlockOverlayGuiState)) as UnlockOverlayGuiState;
		if (unlockGuiState != null)
		{
			unlockGuiState.Initialize();
		}

		// Player session...
		playerGameSession = GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession;
		opponentGameSession = GameplayAccesPoint.Instance.gameSessionDataController.opponentGameSession;

		// Confetti stuff...
		particlesUIScalar = FindOrCreateUIRoot().transform.localScale.x;
		confettiParticles = GameObjectHelper.FindChildComponentByName<ParticleSystem>(this.gameObject, "r_winParticles");
		if (confettiParticles != null)
		{
			// Worked example: with a UI root x scale of 0.5, a local position of (100, 40, 0)
			// becomes (200, 80, 0).
			confettiParticles.transform.localPosition /= particlesUIScalar;
		}
		particleLayer = UGuiHelper.GetComponentInChild<ParticleLayer>(this.gameObject, "ParticleLayer");
		if(particleLayer != null)
		{
			// The layer stays inactive and never blocks clicks; ShowConfetti switches it on.
			particleLayer.gameObject.SetActive(false);
			var cg = particleLayer.gameObject.GetComponent<CanvasGroup>();
			if(cg != null)
			{
				cg.blocksRaycasts = false;
				cg.interactable = false;
			}
		}

		confettiCamera = this.gameObject.GetComponentInChildren<ParticleCamera>();

		// Activation alone does not show the screen; TransitionIn, called from Open, is what makes
		// it visible.
		SetVisibleOnActivate = false;
		SetVisible(false);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		// If our confetti particles are running... lets stop!
		if (confettiParticles != null)
		{
			confettiParticles.Stop();
		}

		// These stop the counting and XP sounds started by the animations, so they do not carry on
		// after the screen closes.
		AudioManager.Instance.SkipCounterSound();
		AudioManager.Instance.SkipXPSound();
	}

	/// <summary>
	/// Do opening stuff like animations etc.
	/// </summary>
	public virtual void Open()
	{
		TransitionIn();

		// Without a data manager or inventory nothing is saved, waitingForUserdata stays false,
		// and the running totals keep their previous values (zero on first use).
		if (this.dataManager != null && this.dataManager.inventoryController != null)
		{
			this.waitingForUserdata = true;

			// We want to keep track of our amount of currency at the start of the animation
			this.startupStamps = this.dataManager.inventoryController.stamps;
			this.startupWings = this.dataManager.inventoryController.diamonds;

			// Hidden again by the save callback.
			if(this.loader != null)
				this.loader.SetActive(true);
			this.dataManager.SaveSessionDataToDatabase(OnSavegameComplete);
		}
	}

	private void TransitionIn()
	{
		Animation anim = this.gameObject.GetComponent<Animation>();
		if(anim != null)
		{
			// Rewind restarts the intro from its first frame when the screen is opened again.
			anim.Rewind();
			AnimationHelper.PlayFirstAvailableAnimation(anim, WrapMode.Once);
			
			StartCoroutine(DisableMainCamAfterAnim(anim));
		}
		
		SetVisible(true);
	}
	
	private IEnumerator DisableMainCamAfterAnim(Animation anim)
	{
		while (anim != null && anim.isPlaying)
			yield return null;
	}

	protected void ShowConfetti()
	{
		if (confettiCamera != null)
		{
			// The capture camera gets the same UI scale that Initialize used to reposition the
			// particles.
			confettiCamera.StartCapturingParticles(particlesUIScalar);
		}
		if (confettiParticles != null)
		{
			confettiParticles.Play();
		}
		if (particleLayer != null && particleLayer.gameObject != null)
		{
			particleLayer.gameObject.SetActive(true);
		}
	}
	
	protected void InitSharedUI()
	{
		// XP Bar...
		if (xpBar != null)
		{
			xpBar.Initialize();
			// The bar stays hidden until AnimateBottomContainer calls ShowData.
			xpBar.Hide();
		}

		// Next level message...
		if (txtNextLevelMessage != null)
		{
			txtNextLevelMessage.text = string.Empty;
		}

		// User stuff...
		JetsGUIHelper.SetUserWingsAmount(this.stateManager, this.currencybarStamps, this.currencybarWings);
	}

	/// <summary>
	/// Either way the loader is hidden and AnimateBottomContainer stops waiting; only a successful
	/// save hands on the rewarded wings.
	/// </summary>
	protected virtual void OnSavegameComplete(bool succesfull, int challengerId, int[] unlockedWings, string errorMessage)
	{
		this.waitingForUserdata = false;

		if(this.loader != null)
			this.loader.SetActive(false);

		if(!succesfull)
		{
			return;
		}

		this.wingsRewarded = unlockedWings;
	}

	protected void HideUnnessaryScoreIcons(GameObject parent, MissionType missionType)
	{
		if(parent == null)
			return;

		var image = UGuiHelper.GetComponentInChild<Image>(parent, "r_MissionIcon");
		if(image != null)
		{
			// The sprite is looked up by the mission type's enum name under Resources; if no asset
			// matches, Resources.Load returns null and the icon is left with no sprite.
			image.sprite = Resources.Load<Sprite>("Textures/Interface/MissionIcons/" + missionType.ToString());
		}
	}

	/// <summary>
	/// Worked example: 12 collected stamps tween from 0 to 12 over 0.75 s, and after 0.5 s the
	/// increment step adds 1.25 s of punch and wait. The top bar then rolls from startupStamps to
	/// startupStamps + 12 over 1 s, while the wings step already begins.
	/// </summary>
	protected virtual IEnumerator AnimateCurrencyScores()
	{
		if (playerGameSession != null)
		{
			if (txtScoreStamps != null && txtScoreWings != null)
			{
				txtScoreStamps.text = "0";
				txtScoreWings.text = "0";

				if(playerGameSession.stampsCollected > 0)
				{
					AudioManager.Instance.PlayCounterLoopSound(0.5f);

					int collectedStamps = 0;
					// DOTween reads the count through the getter and writes it through
					// SetAnimScore, which also updates collectedStamps so the getter and the text
					// stay in step.
					DOTween.To(()=> collectedStamps, (value) => SetAnimScore(value, this.txtScoreStamps, ref collectedStamps), playerGameSession.stampsCollected, 0.75f);
					yield return new WaitForSeconds(0.5f);
				}

				IEnumerator iterStamps = AnimateCurrencyIncrement(txtScoreStamps, currencybarStamps, this.startupStamps, playerGameSession.stampsCollected);
				// Stepping the nested enumerator by hand and re-yielding each value lets Unity
				// carry out the inner WaitForSeconds inside this coroutine.
				while (iterStamps.MoveNext())
				{
					yield return iterStamps.Current;
				}
				// Raising the total keeps it equal to the bar's new value, so later increments
				// such as AnimateRankWingsRewarded start from the right number.
				this.startupStamps += playerGameSession.stampsCollected;

				if(playerGameSession.wingsCollected > 0)
				{
					int collectedWings = 0;
					DOTween.To(()=> collectedWings, (value) => SetAnimScore(value, this.txtScoreWings, ref collectedWings), playerGameSession.wingsCollected, 0.75f);
					yield return new WaitForSeconds(0.5f);
				}
				IEnumerator iterWings = AnimateCurrencyIncrement(txtScoreWings, currencybarWings, this.startupWings, playerGameSession.wingsCollected);
				while (iterWings.MoveNext())
				{
					yield return iterWings.Current;
				}

				this.startupWings += playerGameSession.wingsCollected;

				if (currencyScore != null)
				{
					currencyScore.DOPunchScale(new Vector3(.25f, .25f, .25f), .35f, 10, 1);
				}
			}
		}
	}

	/// <summary>
	/// With a positive increment and a target field, this punches the source text, waits 1.25 s,
	/// plays the counter sound and starts the top-bar tween without waiting for it to finish. A
	/// zero or negative increment only pauses 0.25 s, and a null target skips everything.
	/// </summary>
	private IEnumerator AnimateCurrencyIncrement(Text source, Text moveTo, int startValue, int increment)
	{
		if (source == null)
			yield break;
		
		if (increment > 0)
		{
			if (moveTo != null)
			{
				IEnumerator iter = AnimateCurencyScore(source, moveTo);
				while (iter.MoveNext())
				{
					yield return iter.Current;
				}

				AudioManager.Instance.Play (AudioChannelIDX.InterfaceFX, "CounterLoop", 1.0f, false, 0f, 1f);
				AnimateTopCurrency(moveTo, startValue, increment);
			}				
		}
		else
		{
			yield return new WaitForSeconds(.25f);
		}
	}

	private void AnimateTopCurrency(Text targetField, int startValue, int increment)
	{
		if (targetField == null)
		{
			return;
		}

		// The counting tween needs inventory data and a positive increment, but the punch below
		// runs either way.
		if (increment > 0 && dataManager != null && dataManager.inventoryController != null)
		{
			int collected = startValue;
			DOTween.To(()=> collected, (value) => SetAnimScore(value, targetField, ref collected), startValue + increment, 1f);
		}
		targetField.GetComponent<RectTransform> ().DOPunchScale (new Vector3 (0.5f, 0.5f, 0.5f), 1f);
	}

	protected IEnumerator AnimateBottomContainer()
	{
		// Blocks until OnSavegameComplete runs, so wingsRewarded is set before ShowData; if Open
		// never started a save, this passes at once.
		while (waitingForUserdata)
		{
			yield return null;
		}

		if (bottomContainer == null)
		{
			yield break;
		}

		bottomContainer.DOPunchScale(new Vector3(.15f, .15f, .15f), .5f, 10, 1);
		
		if(xpBar != null)
		{
			MissionData missionData = null;
			// We use current xp int MissionXPData for xp bar animation
			// We use changed xp later, for level buy up message. 
			if (dataManager != null && dataManager.xpController != null)
			{
				// Without an XP controller missionData stays null, so ShowData runs on the bar's
				// earlier data and no message or AfterAnimationXpbarAnimation call follows.
				missionData = dataManager.xpController.GetMissionXP(playerGameSession.missionType);
				xpBar.SetData (missionData, unlockGuiState);
			}

			// AnimateRankWingsRewarded is handed to the bar as the counter for each rank wing
			// reward.
			xpBar.ShowData(wingsRewarded, AnimateRankWingsRewarded);
			while (xpBar.isBusy)
			{
				yield return null;
			}

			// If we've leveled up a city, let's display a new mission location in our unlock overlay...!
			userUnlockedNewMission = (missionData != null && missionData.oldXP.Level == 0 && missionData.currentXP.Level > 0) ? MissionLibrary.Instance.GetNextUnlockMission(missionData.mission) : MissionType.undefined;

			if (missionData != null)
			{
				// Next level message...
				bool isLastMissionOfCity = MissionLibrary.Instance.IsLastMissionOfCity(missionData.mission);
				// Worked example: max 500 and XP 460 leave 40, which selects
				// NextLevelMessageAlmost. The unlock message is used instead while the level is
				// still 0 and the mission is not the last one of its city.
				int xpTillNextLevel = missionData.currentXP.max - missionData.currentXP.XP;
				string txt = string.Empty;
				if (missionData.currentXP.Level == 0 && !isLastMissionOfCity)
				{
					txt = DictionaryManager.Instance.GetDynamicText("NextLevelMessageUnlock", new string[] { "amount", xpTillNextLevel.ToString() });
				}
				else
				{
					if (xpTillNextLevel < 50)
					{
						txt = DictionaryManager.Instance.GetDynamicText("NextLevelMessageAlmost", new string[] { "amount", xpTillNextLevel.ToString() });
					}
					else
					{
						txt = DictionaryManager.Instance.GetDynamicText("NextLevelMessageLevel", new string[] { "amount", xpTillNextLevel.ToString() });
					}
				}

				if (txtNextLevelMessage != null)
				{
					txtNextLevelMessage.text = txt;
				}

				yield return new WaitForSeconds(1f);

				AfterAnimationXpbarAnimation();
			}
		}

		yield return new WaitForSeconds(.25f);
	}
	
	protected virtual void AfterAnimationXpbarAnimation()
	{
	}

	protected IEnumerator AnimateBottomButtons()
	{
		if (bottomButtons != null)
		{
			this.bottomButtons.alpha = 0;
			this.bottomButtons.DOFade(1f, .5f);
			yield return new WaitForSeconds(0.5f);

			// Input is enabled only after the 0.5 s fade ends, so half-faded buttons can't be
			// pressed.
			this.bottomButtons.interactable = true;
			this.bottomButtons.blocksRaycasts = true;
		}			
	}
	
	private IEnumerator AnimateRankWingsRewarded(int increment)
	{
		IEnumerator iterWings = AnimateCurrencyIncrement(txtScoreWings, currencybarWings, this.startupWings, increment);
		while (iterWings.MoveNext())
		{
			yield return iterWings.Current;
		}

		// Each reward raises the total, so two rewards of 5 starting from 100 count 100 to 105 and
		// then 105 to 110.
		startupWings += increment;
	}

	protected void SetAnimScore(int value, MissionType type, Text txt, ref int score)
	{
		if (txt == null)
		{
			return;
		}

		// Writing back through ref keeps the tween's getter variable in step with the text; with a
		// null text the variable is not updated.
		score = value;
		txt.text = MissionScoreHandler.FormatScore (type, value);
	}

	protected void SetAnimScore(int value, Text txt, ref int score)
	{
		if (txt == null)
		{
			return;
		}
		
		score = value;
		txt.text = value.ToString ();
	}

	protected IEnumerator AnimateCurencyScore(Text textfield, Text targetField)
	{
		// The caller has to pass a non-null textfield, which AnimateCurrencyIncrement checks
		// first; the two waits add up to 1.25 s.
		RectTransform rect = textfield.GetComponent<RectTransform>();
		rect.DOPunchScale(new Vector3(.15f, .15f, .15f), .5f, 10, 1);
		
		yield return new WaitForSeconds(.75f);
		
		yield return new WaitForSeconds(.5f);
	}

	protected void GoToMainMenu(object callbackArgs = null)
	{
		// The screen's own GameObject name is passed as the state data.
		stateManager.SetStateWithData<MainMenuState>(this.name, string.Empty);
	}

	protected void GoToGameSetup(GameSetupChoices choices)
	{
		// choices must be non-null; the unlock result from AnimateBottomContainer travels on with
		// it.
		choices.userUnlockedNewMission = userUnlockedNewMission;
		
		// Fly away!
		stateManager.SetStateWithData<GameSetupGuiState>(choices, string.Empty);
	}
}
