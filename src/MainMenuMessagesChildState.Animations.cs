using DG.Tweening;
using System.Collections;
using UnityEngine;

public partial class MainMenuMessagesChildState
{
	/// <summary>
	/// Items pop in one after another from zero scale. Delete presses are dropped until all are in,
	/// so the list is not changed while it is walked.
	/// </summary>
	private IEnumerator AnimateAddMessages()
	{
		this.animBusy = true;
		foreach (MainMenuMessagesChildState.Message message in this.messages)
		{
			if (message.rect != null)
			{
				message.rect.localScale = Vector3.zero;
			}
		}
		foreach (MainMenuMessagesChildState.Message message in this.messages)
		{
			if (message.rect != null)
			{
				message.rect.DOScale(Vector3.one, this.animDuration / 2f).SetEase(Ease.OutBack);
				yield return new WaitForSeconds(this.animDuration / 4f);
			}
		}
		yield return new WaitForSeconds(this.animDuration / 2f);
		this.animBusy = false;
	}

	/// <summary>
	/// The item shrinks away, then leaves the list and its object is destroyed. With the last one
	/// gone the no-messages notice pops in.
	/// </summary>
	private IEnumerator AnimateRemoveMessage(Message target)
	{
		this.animBusy = true;
		if (target.rect != null)
		{
			target.rect.DOScale(Vector3.zero, this.animDuration / 2f).SetEase(Ease.InBack);
		}
		yield return new WaitForSeconds(this.animDuration / 2f);
		this.messages.Remove(target);
		if (target.rect != null)
		{
			UnityEngine.Object.Destroy(target.rect.gameObject);
		}
		if (this.messages.Count == 0 && this.noMessages != null)
		{
			this.noMessages.SetActive(true);
			this.noMessages.transform.localScale = Vector3.zero;
			this.noMessages.transform.DOScale(Vector3.one, this.animDuration / 2f);
		}
		this.animBusy = false;
	}
}
