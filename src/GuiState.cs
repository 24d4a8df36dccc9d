/*
 * Screen-level UI state that shows and hides by reparenting its transform between a UI root and a
 * UI storage object, toggling its CanvasGroup's interaction with each move. By default, activation
 * shows it at once, while deactivation waits PostponeDeactivateFrames frames in a coroutine before
 * running the base deactivate and hiding. Around leave transitions, every child CanvasGroup is
 * made non-interactive and later restored to its saved setting.
 */
using DG.Tweening;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuiState : VisualState
{
    [HideInInspector]
    public RectTransform myRect;
    [HideInInspector]
    public CanvasGroup myCanvasGroup;

    [HideInInspector]
    public bool IsVisible = true;

    [HideInInspector]
    public int PostponeDeactivateFrames = 1;

    [HideInInspector]
    public bool SetVisibleOnActivate = true;

    [HideInInspector]
    public bool SetInvisibleOnDeactivate = true;

    private bool isFirstTimeVisible = true;

    private bool postponeHideOnDisable;

    private bool isDestroyed;

    private Dictionary<CanvasGroup, bool> canvasGroupStates = new Dictionary<CanvasGroup, bool>();
    private Transform _origionalParent;

    public override void Initialize()
    {
        myRect = gameObject.GetComponent<RectTransform>();
        // A CanvasGroup is required, so one is added before base initialization if it is absent.
        myCanvasGroup = gameObject.GetComponent<CanvasGroup>();

        if (myCanvasGroup == null)
        {
            myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        base.Initialize();
    }

    /// <summary>
    /// Set the State visible or invisible. Notify the StateManager about the new logic state of this State.
    /// </summary>
    /// <param name="visible">Whether the State should be set visible or not.</param>
    public virtual void SetVisible(bool visible)
    {
        // Unity's overloaded == makes this true for a destroyed component, so calls after
        // destruction do nothing.
        if (this == null)
        {
            return;
        }

        if (gameObject == null)
        {
            return;
        }

        IsVisible = visible;

        if (myCanvasGroup != null)
        {
            // Alpha is left untouched; visibility here means interactivity plus the parent change
            // below.
            myCanvasGroup.interactable = myCanvasGroup.blocksRaycasts = visible;
        }

        if (visible)
        {
            // Falls back to the UI root when there is no remembered parent or the remembered
            // parent is the storage, so showing never leaves the object in storage.
            if (_origionalParent == null || _origionalParent == FindOrCreateUIStorage().transform)
            {
                _origionalParent = FindOrCreateUIRoot().transform;
            }
            UGuiHelper.SetParent(_origionalParent, transform, false);
        }
        else
        {
            // Remembers where the object sat, so the next SetVisible(true) puts it back there.
            _origionalParent = transform.parent;

            UGuiHelper.SetParent(FindOrCreateUIStorage().transform, transform, false);
        }

        // The very first SetVisible call, whether it shows or hides, is not reported to the state
        // manager.
        if (!isFirstTimeVisible)
        {
            stateManager.NotifyGuiStateVisibility(this, visible);
        }

        isFirstTimeVisible = false;
    }

    public virtual void SetParent(Transform parent)
    {
        if (parent == null || parent == transform.parent)
        {
            return;
        }

        // Becomes the parent that a later SetVisible(true) restores.
        _origionalParent = parent;
        UGuiHelper.SetParent(parent, transform, true);
    }

    protected void SetAlpha(float alpha)
    {
        if (myCanvasGroup != null)
        {
            myCanvasGroup.alpha = alpha;
        }
        else
        {
            Jets.LogWarning("Want to set alpha to " + alpha + " but can't. I could not find the Canvas Group.");
        }
    }

    protected void ToggleVisible()
    {
        SetVisible(!IsVisible);
    }

    public override void BeforeLeaveTransition()
    {
        base.BeforeLeaveTransition();

        SaveCanvasGroupStates();
    }

    public override void AfterLeaveTransition()
    {
        base.AfterLeaveTransition();

        RestoreCanvasGroupStates();
    }

    protected override void OnActivate()
    {
        if (SetVisibleOnActivate)
        {
            SetVisible(true);
        }

        base.OnActivate();
    }

    protected override void OnDeactivate()
    {
        // Base deactivation is deferred to ExecuteDeactivate instead of running now.
        CoroutineStarter.Instance.StartCoroutine(PostponeDeactivate());
    }

    protected virtual void OnDestroy()
    {
        isDestroyed = true;
    }

    private IEnumerator PostponeDeactivate()
    {
        // With the default of 1, this yields once, so deactivation runs next frame; with 0 or
        // less, it runs inside StartCoroutine right away.
        for (int i = PostponeDeactivateFrames; i-- > 0;)
        {
            yield return null;
        }

        ExecuteDeactivate();
    }

    private void ExecuteDeactivate()
    {
        // The object may have been destroyed during the wait; Unity's bool conversion on
        // gameObject catches that.
        if (isDestroyed || !gameObject)
        {
            return;
        }

        base.OnDeactivate();
        if (SetInvisibleOnDeactivate)
        {
            SetVisible(false);
        }
    }

    public bool TestInputAllowed()
    {
        return true;
    }

    private void HookToggleSounds(bool enable)
    {
        Toggle[] toggles = GetComponentsInChildren<Toggle>();

        foreach (Toggle toggle in toggles)
        {
            if (enable)
            {
                toggle.onValueChanged.AddListener(delegate(bool arg0) { OnToggleClicked(); });
            }
            else
            {
                toggle.onValueChanged.RemoveListener(delegate(bool arg0) { OnToggleClicked(); }); 
            }
        }

    }

    void OnToggleClicked()
    {
        AudioManager.Instance.PlayToggleSound();
    }

    private void SaveCanvasGroupStates()
    {
        // Includes inactive children; a fresh dictionary on each save drops any previous record.
        canvasGroupStates = new Dictionary<CanvasGroup, bool>();

        CanvasGroup[] groups = gameObject.GetComponentsInChildren<CanvasGroup>(true);
        foreach (CanvasGroup group in groups)
        {
            canvasGroupStates.Add(group, group.interactable);
            group.interactable = false;
        }
    }

    private void RestoreCanvasGroupStates()
    {
        if (canvasGroupStates != null && canvasGroupStates.Count > 0)
        {
            foreach (KeyValuePair<CanvasGroup, bool> state in canvasGroupStates)
            {
                // Groups destroyed since the save compare equal to null in Unity and are skipped.
                if (state.Key == null)
                {
                    continue;
                }

                state.Key.interactable = state.Value;
            }
        }
    }

    [ContextMenu("Set Visible")]
    public void ContextMenuSetVisTrue()
    {
        SetVisible(true);
    }

    [ContextMenu("Set Invisible")]
    public void ContextMenuSetVisFalse()
    {
        SetVisible(false);
    }
}
