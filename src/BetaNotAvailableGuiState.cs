/*
 * Shows a notice as a child of the StateManager's current state that fades in over half a second;
 * after any left mouse-button release it fades out and destroys its own GameObject.
 */
using UnityEngine;

using DG.Tweening;

public class BetaNotAvailableGuiState : GuiState
{
	private CanvasGroup group;

	public static void Open()
	{
		StateManager manager = FindObjectOfType<StateManager>();
		if (manager != null && manager.State != null)
		{
			BetaNotAvailableGuiState state = manager.State.CreateChildState (typeof(BetaNotAvailableGuiState)) as BetaNotAvailableGuiState;
			if (state != null)
			{
				state.Initialize ();
			}
		}
	}

	public override void Initialize ()
	{
		base.Initialize ();
		SetVisible(true);

		group = this.GetComponent<CanvasGroup> ();
		if (group != null) 
		{
			group.alpha = 0f;
			group.DOFade (1f, 0.5f);
		}
	}

	private void Update ()
	{
		if (Input.GetMouseButtonUp (0)) 
		{
			if (group != null)
			{
				group.alpha = 1f;
				group.DOFade(0f, 0.5f).OnComplete(this.Close);
			}
		}
	}

	private void Close ()
	{
		UnityEngine.Object.Destroy (this.gameObject);
	}
}
