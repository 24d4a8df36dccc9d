/*
 * Slides one GUI state off screen and another on while StateManager switches between them. The
 * static entry point creates a persistent GameObject carrying this component. Its coroutine first
 * switches the state, then animates both RectTransforms sideways with DOTween while keeping both
 * states active and visible every frame. Afterwards it restores their flags, input and positions
 * and destroys itself. The static isBusy flag is shared by all instances, so a request made while
 * a transition runs is dropped rather than queued. States implementing ITransitionAware get Before
 * and After callbacks around the animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using System.Collections;

/// <summary>
/// LorlavanGuiStateTransition provides a flexible GuiState transition system for Lorlavan.
/// Simply call the static method TransiteGuiState with the two gui states.
/// Using LorlavanGuiStateTransition.isBusy you can prevent new transitions from starting while another
/// transition is already running.
/// </summary>
public class LorlavanGuiStateTransition : MonoBehaviour, ITransitionAware {
    /// <summary>
    /// Looked up in Awake; if it is null, AnimateTransition animates nothing and only resets
    /// isBusy.
    /// </summary>
    private StateManager stateManager = null;
    private GuiState currentState = null;
    private GuiState nextState = null;
    /// <summary>
    /// Seconds for the main slide; each edge offset in OffsetAnimateIn takes a third of it, about
    /// 0.167 s at the default 0.5.
    /// </summary>
    private float animDuration = 0.5f;
    private bool isFirstTimeGuiChange = true;
    /// <summary>
    /// While true, AnimateTransition waits frame by frame before doing anything; only the
    /// ITransitionAware methods at the end of the class change it.
    /// </summary>
    private bool locked = false;
    /// <summary>
    /// Filled in from the r_UIRoot object at the start of the animation; ForceStatesVisible
    /// compares each state's parent against it.
    /// </summary>
    private RectTransform uiRoot;

    /// <summary>
    /// Returns true if a transition is currently running.
    /// </summary>
    public static bool isBusy { get; private set; }

    /// <summary>
    /// This is the main entry point of the transition. Create a new transition object,
    /// add it to the scene, and start the transition.
    /// </summary>
    public static void TransiteGuiState<T>(GuiState current, bool reverse, object data = null) where T : GuiState {
        // DontDestroyOnLoad keeps the transition object, and so its coroutine, alive if a scene
        // load happens mid-transition.
        GameObject go = new GameObject("LorlavanGuiStateTransition");
        DontDestroyOnLoad(go);
        // AddComponent runs Awake immediately, so stateManager is already looked up when
        // StartTransition is called.
        LorlavanGuiStateTransition transition = go.AddComponent<LorlavanGuiStateTransition>();
        transition.StartTransition<T>(current, reverse, data);
    }

    private void Awake() {
        stateManager = FindObjectOfType<StateManager>();
    }

    private void OnDestroy() {
        stateManager = null;
        currentState = null;
        nextState = null;        
    }

    /// <summary>
    /// Starts a transition animation to go from one state to the other.
    /// </summary>
    private void StartTransition<T>(GuiState current, bool reverse, object data) where T : GuiState {
        // check if another animation is still running
        if ( isBusy ) {
            // The rejected request is discarded, not queued, and the caller gets no sign that
            // nothing happened.
            Destroy(gameObject);
            return;
        }

        currentState = current;
        // A coroutine runs synchronously up to its first yield, so isBusy is already true when
        // StartCoroutine returns and a second call in the same frame is rejected.
        StartCoroutine(AnimateTransition<T>(current, reverse, data));
    }

    /// <summary>
    /// This is the coroutine that keeps running until the transition is complete.
    /// </summary>
    private IEnumerator AnimateTransition<T>(GuiState currentState, bool reverse, object data) where T : GuiState {
        isBusy = true;

        while (locked) { yield return null; }

        Type nextType = typeof(T);
        // Without both the state manager and the current state, nothing is animated and control
        // falls through to the isBusy reset at the end.
        if (stateManager != null && currentState != null && nextType != null && nextType.IsSubclassOf(typeof(GuiState))) {
            GameObject uiRootGo = GameObject.Find("r_UIRoot");
            if(uiRootGo != null) {
                uiRoot = uiRootGo.GetComponent<RectTransform>();
            }
            
            var currentGroup = currentState.GetComponent<CanvasGroup>();
            var myRect = currentState.GetComponent<RectTransform>();

            if (currentGroup == null) {
                Debug.LogError("LorlavanGuiStateTransition - currentGroup null!");
            } else {
                // Both states keep these flags off for the whole animation, and they are set back
                // to true only after the slide; ForceStatesVisible handles visibility in between.
                currentState.SetInvisibleOnDeactivate = false;
                currentState.SetVisibleOnActivate = false;

                if ( data == null ) {
                    stateManager.SetState<T>();
                } else {
                    stateManager.SetStateWithData<T>( data, string.Empty );
                }

                // The new state is found by type after SetState; if several objects of type T
                // exist, FindObjectOfType may return any of them.
                nextState = FindObjectOfType<T>();

                if (nextState != null) {
                    nextState.SetInvisibleOnDeactivate = false;
                    nextState.SetVisibleOnActivate = false;
                    var nextRect = nextState.GetComponent<RectTransform>();
                    var nextGroup = nextState.GetComponent<CanvasGroup>();

                    if (nextGroup == null) {
                        Debug.LogError("LorlavanGuiStateTransition - nextGroup null!");
                    } else {
                        // Both groups ignore input while they move and are re-enabled only after
                        // the slide completes.
                        currentGroup.interactable = false;
                        currentGroup.blocksRaycasts = false;
                        nextGroup.interactable = false;
                        nextGroup.blocksRaycasts = false;

                        // Exceptions from the Before callbacks are logged and swallowed so the
                        // animation still runs.
                        try {
                            if(currentState is ITransitionAware) {
                                ((ITransitionAware)currentState).BeforeLeaveTransition();
                            }
                            if(nextState is ITransitionAware) {
                                ((ITransitionAware)nextState).BeforeEnterTransition();
                            }
                        } catch(Exception e) {                            
                            Debug.LogError(e.Message + e.StackTrace);
                        }
                        //animate state transition
                        
                        var canvas = currentState.gameObject.GetComponentInParent<Canvas>();
                        if(canvas == null) {
                            Debug.LogError("LorlavanGuiStateTransition - tha fuck?");
                            isBusy = false;
                            Destroy(gameObject);
                            yield break;
                        }

                        // origNextPos is where the outgoing state is parked afterwards;
                        // origCurrentPos holds the incoming state's resting position, which it
                        // slides back to.
                        var origNextPos = new Vector2(0.5f, 0.5f);
                        var origCurrentPos = nextRect.anchoredPosition;

                        var canvasRect = canvas.GetComponent<RectTransform>();
                        // Example: a canvas 1080 wide puts the incoming state at its resting x +
                        // 1080, off the right edge, and sends the outgoing one toward 0.5 - 1080;
                        // with reverse the signs flip and the new state enters from the left.
                        float diff = reverse ? -canvasRect.sizeDelta.x : canvasRect.sizeDelta.x;
                        nextRect.anchoredPosition = new Vector2(origCurrentPos.x + diff, nextRect.anchoredPosition.y);

                        // The incoming state's edge offset runs before the main slide; its yields
                        // are passed through so their waits still apply, and both states are
                        // forced visible at each step.
                        var animInCurrentRoutine = OffsetAnimateIn(nextRect, true, reverse);
                        while(animInCurrentRoutine.MoveNext()) {
                            ForceStatesVisible();
                            yield return animInCurrentRoutine.Current;
                        }
                        
                        //move in next
                        var currentTween = myRect.DOAnchorPos(new Vector2(origNextPos.x - diff, nextRect.anchoredPosition.y), animDuration);
                        Tween nextTween = nextRect.DOAnchorPos(origCurrentPos, animDuration);
                        // Waits until neither tween is playing, re-forcing visibility every frame.
                        while(currentTween != null && nextTween != null && (currentTween.IsPlaying() || nextTween.IsPlaying())) {
                            ForceStatesVisible();
                            yield return null;
                        }
                                                
                        // The outgoing state's edge offset runs after the slide, moving it further
                        // by its overflow before OffsetAnimateIn snaps it back.
                        var animOutCurrentRoutine = OffsetAnimateIn(myRect, false, reverse);
                        while(animOutCurrentRoutine.MoveNext()) {
                            ForceStatesVisible();
                            yield return animOutCurrentRoutine.Current;
                        }
                        
                        if(nextGroup != null) {
                            nextGroup.blocksRaycasts = true;
                            nextGroup.interactable = true;
                        }

                        // The old state is hidden and moved back to origNextPos with full alpha
                        // and input restored, so it can be shown again later.
                        if (currentGroup != null) {
                            currentGroup.blocksRaycasts = true;
                            currentGroup.interactable = true;
                            currentGroup.alpha = 1;
                            currentState.SetVisible(false);
                            myRect.anchoredPosition = origNextPos;
                        }

                        currentState.SetInvisibleOnDeactivate = true;
                        currentState.SetVisibleOnActivate = true;
                        nextState.SetInvisibleOnDeactivate = true;
                        nextState.SetVisibleOnActivate = true;

                        // Exceptions from the After callbacks are likewise logged and swallowed
                        // before isBusy is cleared.
                        try {
                            if(currentState is ITransitionAware) {
                                ((ITransitionAware)currentState).AfterLeaveTransition();
                            }
                            if(nextState is ITransitionAware) {
                                ((ITransitionAware)nextState).AfterEnterTransition();
                            }
                        } catch(Exception e) {                            
                            Debug.LogError(e.Message + e.StackTrace);
                        }

                        //transition complete
                        isBusy = false;
                        Destroy(gameObject);
                        yield break;
                    }
                } else {
                    Debug.LogError("LorlavanGuiStateTransition - Next state not found!");
                }
            }
        }

        // Reached only on the error paths above; clearing isBusy keeps later transitions from
        // being blocked.
        isBusy = false;
    }

    /// <summary>
    /// Called every frame of the animation; states parented directly under uiRoot are only
    /// activated, while the others also get SetVisible(true).
    /// </summary>
    private void ForceStatesVisible() {
        if(currentState != null) {
            currentState.gameObject.SetActive(true);
            if(currentState.transform.parent != uiRoot) {
                currentState.SetVisible(true);
            }
        }
        if(nextState != null) {
            nextState.gameObject.SetActive(true);
            if(nextState.transform.parent != uiRoot) {
                nextState.SetVisible(true);
            }
        }
    }

    /// <summary>
    /// Example: content 1500 px wide on a 1080 px screen at UI scale 1 gives offset 210. Moving in,
    /// the rect jumps 210 right of pos and tweens back over a third of animDuration; moving out, it
    /// tweens to 210 left of pos. If the content is not wider than the screen, or cannot be
    /// measured, there is no wait.
    /// </summary>
    IEnumerator OffsetAnimateIn(RectTransform rect, bool moveIn, bool reverse) {
        var pos = rect.anchoredPosition;
        Rect worldRect;
        if(UGuiHelper.GetScreenSpaceRectByContent<Image>(rect.gameObject, out worldRect, false)) {
            float offset = (worldRect.width - Screen.width) / 2f * GetUIScalar();
            if(offset > 0) {
                if(reverse) {
                    offset = -offset;
                }
                if(moveIn) {
                    rect.anchoredPosition = pos + new Vector2(offset, 0);
                    rect.DOAnchorPos(pos, animDuration / 3f);
                } else {
                    rect.DOAnchorPos(pos - new Vector2(offset, 0), animDuration / 3f);
                }
    
                yield return new WaitForSeconds(animDuration / 3f);
            }
        }
        // The rect always ends at its starting position, including after a move-out tween.
        rect.anchoredPosition = pos;
    }
    
    /// <summary>
    /// Horizontal scale of r_UIRoot, or 1 when that object or its RectTransform is missing;
    /// OffsetAnimateIn multiplies the screen-pixel overflow by it.
    /// </summary>
    float GetUIScalar() {
        var uiRootObj = GameObject.Find("r_UIRoot");
        if(uiRootObj != null) {
            var uiRootRect = uiRootObj.GetComponent<RectTransform>();
            if(uiRootRect != null) {
                return uiRootRect.localScale.x;
            }
        }
        return 1;
    }
    #region - ITransitionAware -
    /// <summary>
    /// These ITransitionAware methods only set locked, which AnimateTransition polls before it
    /// starts.
    /// </summary>
    public void BeforeEnterTransition() {
        locked = true;
    }

    public void AfterEnterTransition() {
        locked = false;
    }

    public void BeforeLeaveTransition() {
        locked = true;
    }

    public void AfterLeaveTransition() {
        locked = true;        
    }
    #endregion
}
