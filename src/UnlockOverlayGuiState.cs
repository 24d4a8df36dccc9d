using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay that shows what was just rewarded or unlocked (a reward, a new mission, a new level).
/// It stays busy until the player taps, then hides and raises OnScreenClosed once.
/// </summary>
public class UnlockOverlayGuiState : GuiState
{
	public bool isBusy;

	public event Action OnScreenClosed;

	private Text titleTxt;

	private Text subtitleTxt;

	private Text amountTxt;

	private Image iconImg;

	private float animDuration = 0.35f;

	public override void Initialize()
	{
		base.Initialize();

		GameObject myGo = gameObject;
		titleTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtTitle");
		subtitleTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtSubtitle");
		amountTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtAmount");
		iconImg = UGuiHelper.GetComponentInChild<Image>(myGo, "r_ImgIcon");

		// Hidden until one of the Show calls.
		SetVisibleOnActivate = false;
		SetVisible(false);
	}

	/// <summary>
	/// Both are dictionary keys, the title second as the reward screens give it ("Rewarded", no subtitle); an empty one
	/// leaves its text empty.
	/// </summary>
	public void Show(string subtitle, string title, Sprite icon, int amount)
	{
		ShowTexts(GetText(title), GetText(subtitle), icon, amount);
	}

	public void Show(MissionType mission, int wings)
	{
		MissionDescriptor descriptor = MissionLibrary.Instance.GetDescriptor(mission);
		ShowTexts(GetText("UnlockOverlay_NewMission"), SelectorItemHelper.GetMissionTitle(mission), descriptor != null ? descriptor.hudIcon : null, wings);
	}

	public void Show(int level, int wings)
	{
		ShowTexts(DictionaryManager.Instance.GetDynamicText("UnlockOverlay_NewLevel", "level", level.ToString()), string.Empty, null, wings);
	}

	private string GetText(string key)
	{
		return string.IsNullOrEmpty(key) ? string.Empty : DictionaryManager.Instance.GetText(key);
	}

	private void ShowTexts(string title, string subtitle, Sprite icon, int amount)
	{
		isBusy = true;

		if (titleTxt != null)
		{
			titleTxt.text = title;
		}
		if (subtitleTxt != null)
		{
			subtitleTxt.text = subtitle;
		}
		if (amountTxt != null)
		{
			// No amount, no amount line.
			amountTxt.gameObject.SetActive(amount > 0);
			amountTxt.text = DictionaryManager.Instance.GetDynamicText("UnlockOverlay_Amount", "amount", amount.ToString());
		}
		if (iconImg != null)
		{
			iconImg.gameObject.SetActive(icon != null);
			iconImg.sprite = icon;
		}

		SetVisible(true);
		// Drawn over the screen that opened it.
		transform.SetAsLastSibling();
		StartCoroutine(AnimateShow());
	}

	/// <summary>
	/// Waits for the pop-in before the tap that closes the overlay, so the tap that opened it does
	/// not close it as well.
	/// </summary>
	private IEnumerator AnimateShow()
	{
		SetAlpha(0f);
		myCanvasGroup.DOFade(1f, animDuration);
		if (iconImg != null)
		{
			iconImg.transform.localScale = Vector3.zero;
			iconImg.transform.DOScale(Vector3.one, animDuration).SetEase(Ease.OutBack);
		}
		yield return new WaitForSeconds(animDuration);

		while (!Input.GetMouseButtonUp(0))
		{
			yield return null;
		}

		myCanvasGroup.DOFade(0f, animDuration);
		yield return new WaitForSeconds(animDuration);
		SetVisible(false);
		isBusy = false;

		// Listeners are added per Show, so they are dropped once told.
		Action closed = OnScreenClosed;
		OnScreenClosed = null;
		if (closed != null)
		{
			closed();
		}
	}
}
