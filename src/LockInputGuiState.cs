/*
 * Shows this state as an input-blocking overlay while the backend reports a locked request and
 * while a real-money shop purchase is pending. It also offers retry or cancel when a backend
 * request fails. It remembers the most recently shown other GUI state, so that overlays and
 * failure popups are skipped on some screens. The backend and shop subscriptions made in
 * Initialize are removed again in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockInputGuiState : GuiState, IStateAware, IGuiStateAware
{
    private BackendManager backend;

    /// <summary>
    /// Last GUI state reported visible, excluding this state and the offline warning; null until
    /// the first such report.
    /// </summary>
    private GuiState lastActiveVisualState;

    #region IStateAware implementation
    void IStateAware.OnSceneStateChange(BaseState oldState, SceneState newState)
    {

    } 

    void IStateAware.OnGameStateChange(BaseState oldState, GameState newState, bool isNewScene)
    {

    } 

    void IStateAware.OnVisualStateChange(BaseState oldState, VisualState newState, bool isNewScene)
    {

    } 
    void IStateAware.OnChildStateChange(BaseState state, bool activated)
    {

    }
	#endregion

    public override void Initialize()
    {
        backend = GameObject.FindObjectOfType<BackendManager>();
        if (backend != null)
        {
            backend.OnInputLock += OnInputLocked;
            backend.OnInputUnlock += OnInputUnlocked;
            backend.OnFailedResponseReceived += OnAnyResponseReceived;
        }

        IapShopPopup.OnRealPurchasePressed += OnIapShopBuy;
        IapShopPopup.OnRealPurchaseCanceled += OnIapShopCancel;
    }

    /// <summary>
    /// The shop events are static, so without unsubscribing they would keep calling handlers on
    /// this destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (backend != null)
        {
            backend.OnInputLock -= OnInputLocked;
            backend.OnInputUnlock -= OnInputUnlocked;
            backend.OnFailedResponseReceived -= OnAnyResponseReceived;
        }

        IapShopPopup.OnRealPurchasePressed -= OnIapShopBuy;
        IapShopPopup.OnRealPurchaseCanceled -= OnIapShopCancel;
    }

    /// <summary>
    /// On login or revive screens no popup opens. Elsewhere the failed request and its callback are
    /// packed into OriginalCallData and handed to the choice popup, which passes it back as the
    /// callback argument.
    /// </summary>
    private void OnAnyResponseReceived(BackendManager.RequestResponseDelegate originalDelegate, Dictionary<string, object> originalCall)
    {
        OriginalCallData callData = new OriginalCallData();
        callData.originalCall = originalCall;
        callData.originalDelegate = originalDelegate;

        if (lastActiveVisualState is LoginState || lastActiveVisualState is ReviveGuiState)
        {
        }
        else
        {
            ChoicePopup.OpenActionPopup(
                "ServerConnectionFailed_Title", // title
                "ServerConnectionFailed_Message", // message
                "ServerConnectionFailed_Retry", // positive button label
                "ServerConnectionFailed_Cancel", // negative button label
                OnRetryClicked, OnCancelClicked, OnForceClosed, // callbacks
                callData);
        }
    }

    private void OnForceClosed(object callbackArg)
    {
        OnInputUnlocked();
    }

    /// <summary>
    /// Cancelling from a game-over screen also switches to the main menu; both cancel paths hide
    /// the overlay.
    /// </summary>
    private void OnCancelClicked(object callbackArg)
    {
        if (lastActiveVisualState is BaseGameOverGuiState)
        {
            stateManager.SetState<MainMenuState>();
        }
        OnInputUnlocked();
    }

    /// <summary>
    /// Re-sends the stored request with its original callback; the overlay is not hidden here.
    /// </summary>
    private void OnRetryClicked(object callbackArg)
    {
        OriginalCallData originalCallData = (OriginalCallData) callbackArg;
        backend.DirectCall(originalCallData.originalCall, originalCallData.originalDelegate);
    }

    /// <summary>
    /// No overlay on login or game-over screens; otherwise it is moved to the last sibling so it
    /// draws above the other UI and catches input.
    /// </summary>
    private void OnInputLocked()
    {
        if (lastActiveVisualState is LoginState || lastActiveVisualState is BaseGameOverGuiState)
        {
        }
        else
        { 
            SetVisible(true);
            transform.SetAsLastSibling();
        }
    }

    private void OnInputUnlocked()
    {
        SetVisible(false);
    }

    private void OnIapShopBuy()
    {
        SetVisible(true);
    }

    private void OnIapShopCancel()
    {
        SetVisible(false);
    }

    public void OnGuiStateVisibilityChange(GuiState state, bool visible)
    {
        if (state is LockInputGuiState || state is OfflineWarningGuiState)
            return;

        if (visible)
        {
            lastActiveVisualState = state;
        }
    }

    public class OriginalCallData
    {
        public BackendManager.RequestResponseDelegate originalDelegate;
        public Dictionary<string, object> originalCall;
    }
}
