/*
 * Builds and shows a reusable modal popup in one of four layouts: a message with an optional
 * spinning load indicator, a single OK button, Accept/Decline, or two custom-labelled action
 * buttons. Each static Open method creates the popup by its shared id, fetches it back and calls
 * the matching Show method. Every Show method first runs ShowPopupBase, which stores the
 * force-close delegate and callback argument and fills the header and message. It then saves the
 * button delegates and switches buttons on or off. The click handlers, registered once in Awake,
 * play a sound, pass callbackArg to the stored delegate and close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChoicePopup : BasePopup
{
	/// <summary>
	/// Every Open method creates and fetches the popup under this one id, so all four layouts share
	/// a single popup.
	/// </summary>
	private const string popupIndentifier = "ChoicePopup";

	/// <summary>
	/// Handed to whichever delegate fires. ShowPopupBase sets it, and ShowMessagePopup passes the
	/// current value back in, so that layout leaves it unchanged.
	/// </summary>
	private object callbackArg;

	#region Member variables

	// Popup components
	protected Text headerText = null;
	protected Text messageText = null;
	protected Text okText = null;
	protected Text actionText = null;
	protected Text subActionText = null;

	protected GameObject acceptButton = null;
	protected GameObject declineButton = null;
	protected GameObject okButton = null;
	protected GameObject actionButton = null;
	protected GameObject subActionButton = null;
	protected GameObject loadIndicator = null;

	/// <summary>
	/// The action layout reuses acceptDelegate and declineDelegate for its Action and SubAction
	/// buttons, so each of these two fields serves two layouts.
	/// </summary>
	protected ClickedDelegate acceptDelegate = null;
	protected ClickedDelegate declineDelegate = null;
	protected ClickedDelegate okDelegate = null;
	protected ClickedDelegate forceCloseDelegate = null;

	/// <summary>
	/// Only ShowMessagePopup sets this flag; Update reads it to decide whether to spin the
	/// indicator.
	/// </summary>
	private bool showLoadIndicator = false;
	#endregion

	//------------------------------------------
	// Generic BasePopup interface
	//------------------------------------------
	public static ChoicePopup OpenMessagePopup(string headerKey, string messageKey, bool showLoadIndicator = true, ClickedDelegate forceCloseDelegate = null, bool headerIsDictKey = true, bool messageIsDictKey = true)
	{
		// If the fetch returns null, setup is skipped and the caller receives null.
		CreateNewPopup( popupIndentifier );

		ChoicePopup popup = (ChoicePopup)GetPopupById( popupIndentifier );
		if (popup != null)
		{
			popup.ShowMessagePopup(headerKey, messageKey, showLoadIndicator, forceCloseDelegate, headerIsDictKey, messageIsDictKey);
		}

		return popup;
	}

	public static ChoicePopup OpenOkPopup(string headerDictKey, string messageDictKey, string okBtnDictKey = "DefaultOk", ClickedDelegate okDelegate = null, ClickedDelegate forceCloseDelegate = null, object callbackArg = null, bool soundsLikeError = true, bool headerIsDictKey = true, bool messageIsDictKey = true)
	{
		CreateNewPopup( popupIndentifier );

		ChoicePopup popup = (ChoicePopup)GetPopupById( popupIndentifier );
		if (popup != null)
		{
			popup.ShowOkPopup(headerDictKey, messageDictKey, okBtnDictKey, okDelegate, forceCloseDelegate, callbackArg, soundsLikeError, headerIsDictKey, messageIsDictKey);
		}
		return popup;
	}

	public static ChoicePopup OpenAcceptDeclinePopup(string headerDictKey, string messageDictKey, ClickedDelegate acceptCallback = null ,  ClickedDelegate declineCallback = null, ClickedDelegate forceCloseDelegate = null, object callbackArg = null, bool headerIsDictKey = true, bool messageIsDictKey = true)
	{
		CreateNewPopup( popupIndentifier );

		ChoicePopup popup = (ChoicePopup)GetPopupById( popupIndentifier );
		if (popup != null)
		{
			popup.ShowAcceptDeclinePopup(headerDictKey, messageDictKey ,acceptCallback, declineCallback, forceCloseDelegate, callbackArg, headerIsDictKey, messageIsDictKey);
		}
		return popup;
	}

	public static ChoicePopup OpenActionPopup(string headerDictKey, string messageDictKey, string actionDictKey, string subActionDictKey ,   ClickedDelegate actionCallback = null ,  ClickedDelegate subactionCallback = null, ClickedDelegate forceCloseDelegate = null, object callbackArg = null)
	{
		CreateNewPopup( popupIndentifier );

		ChoicePopup popup = (ChoicePopup)GetPopupById( popupIndentifier );
		if (popup != null)
		{
			popup.ShowActionPopup(headerDictKey, messageDictKey, actionDictKey, subActionDictKey, actionCallback, subactionCallback, forceCloseDelegate, callbackArg);
		}
		return popup;
	}	

	void Awake()
	{
		// Save references to the components
		GameObject goSelf = gameObject;

		// The Show methods and click handlers use these cached references without null checks, so
		// the prefab must contain children with these exact names.
		headerText = UGuiHelper.GetComponentInChild<Text>( goSelf, "r_Txt_Header" );
		messageText = UGuiHelper.GetComponentInChild<Text>(goSelf, "r_Txt_Message");
		okText      = UGuiHelper.GetComponentInChild<Text>(goSelf, "r_Txt_Ok" );

		acceptButton = goSelf.FindChildByName( "r_Btn_Accept" );
		declineButton= goSelf.FindChildByName( "r_Btn_Decline");
		okButton     = goSelf.FindChildByName( "r_Btn_Ok" );
		loadIndicator= goSelf.FindChildByName( "r_LoadingIndicator" );

		subActionButton = goSelf.FindChildByName( "r_Btn_SubAction" );
		actionButton    = goSelf.FindChildByName( "r_Btn_Action" );

		// Both buttons contain a child named r_Txt_Button, so each search starts at its button
		// rather than the popup root to get the right label.
		actionText		= UGuiHelper.GetComponentInChild<Text>(actionButton, "r_Txt_Button" );
		subActionText	= UGuiHelper.GetComponentInChild<Text>(subActionButton, "r_Txt_Button" );

		// Register for button events
		UGuiHelper.AddOnClickListener(acceptButton,      AcceptClicked, "ButtonBlue" );
		UGuiHelper.AddOnClickListener(declineButton,     DeclineClicked,"ButtonBlue" );
		UGuiHelper.AddOnClickListener(okButton,     	 OkClicked,     "ButtonBlue");
		UGuiHelper.AddOnClickListener(actionButton,      ActionClicked, "ButtonBlue"); 
		UGuiHelper.AddOnClickListener(subActionButton,   SubActionClicked, "ButtonBlue");
	}

	protected void ShowMessagePopup(string headerDictKey, string messageDictKey, bool showLoadIndicator, ClickedDelegate forceCloseDelegate, bool headerIsDictKey, bool messageIsDictKey)
	{
		// Setup the popup
		ShowPopupBase(headerDictKey, messageDictKey, forceCloseDelegate, callbackArg, headerIsDictKey, messageIsDictKey);

		// Setup custom buttons and texts
		acceptButton.SetActive(false);
		declineButton.SetActive(false);
		okButton.SetActive(false);
		subActionButton.SetActive(false);
		actionButton.SetActive(false);
		// ShowPopupBase has just hidden the indicator; it is turned back on only when requested.
		loadIndicator.SetActive(showLoadIndicator);

		this.showLoadIndicator = showLoadIndicator;
	}

	protected void ShowOkPopup(string headerDictKey, string messageDictKey, string okBtnDictKey, ClickedDelegate okDelegate, ClickedDelegate forceCloseDelegate, object callbackArg, bool soundsLikeError, bool headerIsDictKey, bool messageIsDictKey)
	{
		// Setup the popup
		ShowPopupBase(headerDictKey, messageDictKey, forceCloseDelegate, callbackArg, headerIsDictKey, messageIsDictKey);

		this.okDelegate = okDelegate;

		// Setup custom buttons and texts
		acceptButton.SetActive(false);
		declineButton.SetActive(false);
		subActionButton.SetActive(false);
		actionButton.SetActive(false);

		// The OK label is looked up whenever a dictionary exists, regardless of the header and
		// message flags; without one the key itself is shown.
		if (DictionaryManager.Instance != null)
			okText.text = DictionaryManager.Instance.GetText( okBtnDictKey );
		else
			okText.text = okBtnDictKey;

		okButton.SetActive(true);

		// OpenOkPopup defaults this to true, so OK popups play the "ErrorPopup" sound on the
		// InterfaceFX channel unless the caller opts out.
		if (soundsLikeError)
			AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "ErrorPopup");
	}

	protected void ShowAcceptDeclinePopup( string headerDictKey, string messageDictKey, ClickedDelegate acceptCallback, ClickedDelegate declineCallback, ClickedDelegate forceCloseDelegate, object callbackArg, bool headerIsDictKey, bool messageIsDictKey)
	{
		// Setup the popup
		ShowPopupBase(headerDictKey, messageDictKey, forceCloseDelegate, callbackArg, headerIsDictKey, messageIsDictKey);

		// Save the passed parameters
		acceptDelegate = acceptCallback;
		declineDelegate = declineCallback;

		// Setup custom buttons and texts
		acceptButton.SetActive(true);
		declineButton.SetActive(true);
		okButton.SetActive(false);
		subActionButton.SetActive(false);
		actionButton.SetActive(false);	
	}
		
	private void ShowActionPopup(string headerDictKey, string messageDictKey, string actionDictKey, string subActionDictKey ,ClickedDelegate actionCallback ,  ClickedDelegate subactionCallback, ClickedDelegate forceCloseDelegate, object callbackArg)
	{
		// Setup the popup
		ShowPopupBase(headerDictKey, messageDictKey, forceCloseDelegate, callbackArg, true, true);

		// Save the passed parameters
		acceptDelegate = actionCallback;
		declineDelegate = subactionCallback;
		this.forceCloseDelegate = forceCloseDelegate;

		if (DictionaryManager.Instance != null)
			actionText.text = DictionaryManager.Instance.GetText( actionDictKey );
		else
			actionText.text = actionDictKey;

		if (DictionaryManager.Instance != null)
			subActionText.text = DictionaryManager.Instance.GetText( subActionDictKey );
		else
			subActionText.text = subActionDictKey;

		// Setup custom buttons and texts
		acceptButton.SetActive(false);
		declineButton.SetActive(false);
		okButton.SetActive(false);
		subActionButton.SetActive(true);
		actionButton.SetActive(true);	
	}

	private void ShowPopupBase(string headerDictKey, string messageDictKey, ClickedDelegate forceCloseDelegate, object callbackArg, bool headerIsDictKey, bool messageIsDictKey)
	{
		// Save the passed parameters
		this.forceCloseDelegate = forceCloseDelegate;
		this.callbackArg = callbackArg;

		// Make certain the common components are turned off
		loadIndicator.SetActive(false);

		// Do we have dictionary keys or normal strings?
		if (!string.IsNullOrEmpty( headerDictKey ))
		{
			string text = null;
			// When no DictionaryManager instance exists, the key is shown as literal text even if
			// it was flagged as a key.
			if (headerIsDictKey && DictionaryManager.Instance != null)
				text = DictionaryManager.Instance.GetText(headerDictKey);
			else
				text = headerDictKey;

			headerText.text = text;
		}
		if (!string.IsNullOrEmpty( messageDictKey ))
		{
			string text = null;
			if (messageIsDictKey && DictionaryManager.Instance != null)
				text = DictionaryManager.Instance.GetText(messageDictKey);
			else
				text = messageDictKey;

			messageText.text = text;
		}
	}

	void AcceptClicked()
	{
		AudioManager.Instance.PlayAcceptButtonSound();

		// Call the delegate if we have it
		if (acceptDelegate != null)
			acceptDelegate(callbackArg);

		// Close this popup
		Close();
	}

	void DeclineClicked()
	{
		AudioManager.Instance.PlayDeclineButtonSound();

		// Call the delegate if we have it
		if (declineDelegate != null)
			declineDelegate(callbackArg);

		// Close this popup
		Close();
	}

	void OkClicked()
	{
		AudioManager.Instance.PlayGoOnButtonSound();

		// Call the delegate if we have it
		if (okDelegate != null)
			okDelegate(callbackArg);

		// Close this popup
		Close();
	}

	void SubActionClicked()
	{
		AudioManager.Instance.PlayGoOnButtonSound();

		// Call the delegate if we have it
		if (declineDelegate != null)
			declineDelegate(callbackArg);

		// Close this popup
		Close();
	}

	void ActionClicked()
	{
		AudioManager.Instance.PlayGoOnButtonSound();

		// Call the delegate if we have it
		if (acceptDelegate != null)
			acceptDelegate(callbackArg);

		// Close this popup
		Close();
	}

	void Update ()
	{
		// The angle is -realtimeSinceStartup * 360, giving one clockwise turn per real second that
		// continues even when Time.timeScale is 0. For example, at 2.25 s the angle is -810°, the
		// same pose as a quarter turn clockwise.
		if (showLoadIndicator)
		{
			// Make the load indicator spin
			if (loadIndicator != null)
				loadIndicator.transform.eulerAngles = new Vector3(0, 0, -Time.realtimeSinceStartup * 360);
		}
	}

	protected override void ForceClose()
	{
		// Follows the same order as the button handlers: callback with callbackArg first, then
		// Close.
		if (forceCloseDelegate != null)
			forceCloseDelegate(callbackArg);

		Close();
	}
	protected override void CleanPopup()
	{
		// All four delegates are cleared; callbackArg and showLoadIndicator are left as they are.
		acceptDelegate = null;
		declineDelegate = null;
		okDelegate = null;
		forceCloseDelegate = null;
	}
}
