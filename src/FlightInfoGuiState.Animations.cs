using DG.Tweening;
using UnityEngine;

public partial class FlightInfoGuiState
{
	private float animDuration = 0.35f;

	/// <summary>
	/// The panel fades in while it grows to full size, then the booking reward gets a punch.
	/// </summary>
	private void DoAnimations()
	{
		if (myCanvasGroup != null)
		{
			myCanvasGroup.alpha = 0f;
			myCanvasGroup.DOFade(1f, animDuration);
		}

		transform.localScale = Vector3.one * 0.8f;
		transform.DOScale(Vector3.one, animDuration).SetEase(Ease.OutBack);

		if (initialRewardAmount != null)
		{
			initialRewardAmount.transform.DOPunchScale(new Vector3(.25f, .25f, .25f), .35f, 10, 1).SetDelay(animDuration);
		}
	}
}
