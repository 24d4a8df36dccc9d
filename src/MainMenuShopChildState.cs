/*
 * Shop tab that reuses IapShopPopup: Show opens the popup, parents it under this panel and hides
 * the popup's standalone interface. Hide closes whichever popup is current, and OnDestroy
 * reactivates the standalone part.
 */
using UnityEngine;

public class MainMenuShopChildState : GuiState, IMainMenuChild
{
	private IapShopPopup popup;

	private RectTransform popupRect;

	private GameObject standalone;

	public MainMenuShopChildState()
	{
	}

	public string GetTitleDictKey()
	{
		return "MainMenuChild_Shop";
	}

	public void Hide()
	{
		// Closes whichever popup is current, not necessarily the shop popup that Show opened.
		global::BasePopup.CloseCurrent(string.Empty);
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.standalone != null)
		{
			this.standalone.SetActive(true);
		}
	}

	public void SetParent(MainMenuState parent)
	{
	}

	public void Show()
	{
		this.popup = IapShopPopup.OpenPopup("MainMenu");
		if (this.popup != null)
		{
			this.popupRect = this.popup.GetComponent<RectTransform>();
			// Parented without keeping its world position, so it takes this panel's layout.
			this.popupRect.SetParent(base.transform, false);
			this.standalone = GameObjectHelper.FindChildByName(this.popup.gameObject, "r_StandAloneInterface");
			if (this.standalone != null)
			{
				this.standalone.SetActive(false);
			}
		}
		this.SetVisible(true);
	}
}
