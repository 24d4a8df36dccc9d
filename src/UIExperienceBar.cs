/*
 * Animates a mission XP bar from the old XP to the new XP, stepping through every level gained.
 * Initialize looks up the child texts, images and bar, and it must succeed before SetData or
 * ShowData do anything. SetData resets the bar, rebases both XP records to start at zero and shows
 * the old values. AnimateToNextLevel starts a DOTween fill whose completion runs
 * AnimateCompleteDelayed. That coroutine either finishes at the final level and clears isBusy, or
 * advances one level, shows the unlock overlay, waits for a click and an optional wings animation,
 * and fills again.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class UIExperienceBar : MonoBehaviour {
    /// <summary>
    /// The returned IEnumerator is stepped inside this bar's own coroutine, so the bar waits for it
    /// to finish before continuing.
    /// </summary>
    public delegate IEnumerator AnimateWingsCallback(int increment);
    public bool animateFullRange = true;

    /// <summary>
    /// When true, level-ups skip the unlock overlay, click wait and wings callback and go straight
    /// to the next fill.
    /// </summary>
    public bool isStatic;
    /// <summary>
    /// Set by ShowData and cleared only when a fill completes at the final level.
    /// </summary>
    public bool isBusy;

    private RectTransform myRect;
    private CanvasGroup myGroup;
    
    private Text progressionText;
    private Image lowImg;
    private Image highImg;
    private Text lowTxt;
    private Text highTxt;
    private RectTransform percentageBar;
    /// <summary>
    /// Width of the bar at Initialize; every fill fraction is multiplied by it.
    /// </summary>
    private float percentageBarMaxWidth;
    
    private MissionData currentData;
    private int animatingLevel; //the level that the progression bar is currently at
    private int addedLevels; //how many levels were gained from the add experience
    private bool isMissionNextUnlock; //is the current mission bar the next mission unlock
    private Sprite missionIcon;
    public Sprite lockedIcon;
    private Sprite levelIcon;
    
    private bool initialized;
    /// <summary>
    /// Denominator shown in the progression text; each pass sets it before its text tween starts.
    /// </summary>
    private int maxXPLimit;
    /// <summary>
    /// Read in order through wingsRewardIdx, one entry per level-up; a null array or a missing
    /// entry counts as 0 wings.
    /// </summary>
    private int[] wingsRewarded;
    private UnlockOverlayGuiState unlockGuiState;
    private bool useIntro;
    /// <summary>
    /// Number of fill passes started since Reset; 0 marks the first pass, which starts from the old
    /// XP instead of from empty.
    /// </summary>
    private int queueCount;
    private int wingsRewardIdx;

    /// <summary>
    /// When true, SetLevelIndicators shows the numbered layout even at level 0.
    /// </summary>
    private bool isLastUnlock;

    private string missionIdentifier;
    
    private AnimateWingsCallback animateWingsCallback;

    public void Initialize() {
        var go = gameObject;
        myRect = go.GetComponent<RectTransform>();
        myGroup = go.GetComponent<CanvasGroup>();
        
        progressionText = UGuiHelper.GetComponentInChild<Text>(go, "r_TxtProgression");
        lowTxt = UGuiHelper.GetComponentInChild<Text>(go, "r_TxtLowLevel");
        highTxt = UGuiHelper.GetComponentInChild<Text>(go, "r_TxtHighLevel");
        lowImg = UGuiHelper.GetComponentInChild<Image>(go, "r_ImgLowLevel");
        highImg = UGuiHelper.GetComponentInChild<Image>(go, "r_ImgHighLevel");
        percentageBar = UGuiHelper.GetComponentInChild<RectTransform>(go, "r_bar");

        // If any child is missing, initialized stays false, and SetData, ShowData and Reset return
        // early, leaving the bar inert.
        if(lowTxt == null || highTxt == null || highImg == null || lowImg == null || percentageBar == null || progressionText == null) {
            Jets.Log("Something is missing in the xp bar!");
            return;
        }
        
        // Whatever sprite the low image holds at this point becomes the level icon reused by
        // ShowNextLevelLayout.
        levelIcon = lowImg.sprite;
        
        percentageBarMaxWidth = percentageBar.sizeDelta.x;

        initialized = true;
    }

    public void Hide() {
        if(myGroup != null) {
            myGroup.alpha = 0;
        }
    }
    
    public void SetData(MissionData currentData, UnlockOverlayGuiState unlockGuiState, bool useIntro = true) {
        if(!initialized || currentData == null || currentData.mission == MissionType.undefined) {
            return;
        }
        // Reset reads useIntro before the new value is assigned below, so the intro scale and fade
        // follow the previous call's setting.
        Reset();
        
        this.currentData = currentData;
        // This changes the MissionData object passed in; a second SetData with the same object
        // subtracts zero and leaves it unchanged.
        SetXPToStartAtZero();
        
        this.unlockGuiState = unlockGuiState;
        this.useIntro = useIntro;
        
        var missionDescr = MissionLibrary.Instance.GetDescriptor(currentData.mission);
        missionIcon = missionDescr.hudIcon;
        isLastUnlock = MissionLibrary.Instance.IsLastMissionOfCity(currentData.mission);
        missionIdentifier = DictionaryManager.Instance.GetText("MissionObjective_" + missionDescr.type.ToString(), true);

        // Example: old level 2 and current level 4 give addedLevels 2, so the fill takes the
        // level-up path in AnimatePercentageBar.
        addedLevels = currentData.currentXP.Level - currentData.oldXP.Level;
        // A mission still at level 0 announces the next mission unlock on its first level-up
        // instead of a level number.
        isMissionNextUnlock = currentData.oldXP.Level == 0;

        SetToBase();
    }

    //The API returns cumulative XP totals for missions.
    //Therefore, we have to fake the starting XP to be 0 since we want to animate from 0 XP done
    //to the final amount of xp done.
    void SetXPToStartAtZero() {
        if(currentData == null) {
            return;
        }

        // Example: min 1000, XP 1400 and max 2000 become min 0, XP 400 and max 1000.
        var xpCounts = currentData.currentXP.min;
        currentData.currentXP.min -= xpCounts;
        currentData.currentXP.XP -= xpCounts;
        currentData.currentXP.max -= xpCounts;

        xpCounts = currentData.oldXP.min;
        currentData.oldXP.min -= xpCounts;
        currentData.oldXP.XP -= xpCounts;
        currentData.oldXP.max -= xpCounts;
    }
    
    void SetToBase() {
        if (currentData != null) {
            SetLevelIndicators(currentData.oldXP.Level);
            maxXPLimit = currentData.oldXP.max;
            SetXPInfo(currentData.oldXP.XP);
            // The float casts avoid integer division; for example, 400 of 1000 fills 40% of
            // percentageBarMaxWidth.
            var fillAmount = (float) currentData.oldXP.XP / (float) currentData.oldXP.max;
            SetPercentageBar(fillAmount);
        }
    }

    public void ShowData(int[] wingsRewarded = null, AnimateWingsCallback animateWingsCallback = null) {
        if(!initialized) {
            return;
        }
        gameObject.SetActive(true);
        
        this.wingsRewarded = wingsRewarded;
        this.animateWingsCallback = animateWingsCallback;

        // isBusy stays true through every level pass until the final one completes.
        isBusy = true;
        StartCoroutine(ShowDataDelayed());
    }

    void AnimateToNextLevel() {
        AnimatePercentageBar();
        // Incremented after the tween starts, so the first pass sees queueCount 0 and later passes
        // start from empty.
        queueCount++;
    }

    void Reset() {
        if(!initialized) {
            return;
        }
        // Stops any fill tween still running on the bar before the counters and data are cleared.
        DOTween.Kill(percentageBar);
        addedLevels = 0;
        queueCount = 0;
        wingsRewardIdx = 0;
        currentData = null;
        
        percentageBar.sizeDelta = new Vector2(0, percentageBar.rect.height);
        maxXPLimit = 0;
        SetXPInfo(0);
        SetLevelIndicators(0);

        if(useIntro) {
            if(myRect != null) {
                myRect.localScale = new Vector3(5, 5, 5);
            }
            if(myGroup != null) {
                myGroup.alpha = 0;
            }
        }
    }

    /// <summary>
    /// Shows the level after animatingLevel.
    /// </summary>
    void SetLevelIndicators() {
        SetLevelIndicators(animatingLevel + 1);
    }
    
    /// <summary>
    /// Example: level 3 shows 3 and 4 with the level icon on the low side only. Level 0 on a
    /// mission that is not the city's last shows the locked icon on the high side instead.
    /// </summary>
    void SetLevelIndicators(int level) {
        if(isLastUnlock) {
            ShowNextLevelLayout(level);
        } else if(level == 0) {
            ShowUnlockLevelLayout();
        } else {
            ShowNextLevelLayout(level);
        }
    }

    void ShowUnlockLevelLayout() {
        if(lowTxt != null) {
            lowTxt.text = string.Empty;
            lowImg.sprite = missionIcon;
            lowImg.gameObject.SetActive(false);
        }
        
        if(highTxt != null) {
            highTxt.text = string.Empty;
            highImg.sprite = lockedIcon;            
            highImg.gameObject.SetActive(true);
        }
    }
    
    void ShowNextLevelLayout(int level) {
        if(lowTxt != null) {
            lowTxt.text = level + string.Empty;
            lowImg.sprite = levelIcon;
            lowImg.gameObject.SetActive(true);
        }
        if(highTxt != null) {
            // level + 1 is added before the string concatenation, so level 3 shows 4.
            highTxt.text = level + 1 + string.Empty;
            highImg.sprite = levelIcon;
            highImg.gameObject.SetActive(false);
        }    
    }
    
    void PunchLevelIndicators() {
        lowImg.rectTransform.DOPunchScale(Vector3.one * 0.5f, 0.25f, 2);
        highImg.rectTransform.DOPunchScale(Vector3.one * 0.5f, 0.25f, 2);
    }

    void AnimateXPInfo(float value) {
        SetXPInfo(value);
    }

    void SetXPInfo(float current) {
        if (progressionText != null) {
            // Shows the current value, maxXPLimit and the mission objective text fetched in
            // SetData.
            progressionText.text = BigNumbersHelper.ChangeNumber(current) + " / " + BigNumbersHelper.ChangeNumber(maxXPLimit) + " " + missionIdentifier;
        }
    }
    
    void SetPercentageBar(float percentage) {
        // Only the width changes; the height is kept from the bar's current rect.
        percentageBar.sizeDelta = new Vector2(percentageBarMaxWidth * percentage, percentageBar.rect.height);
    }

    void AnimatePercentageBar() {
        if (currentData != null) {
            // Both fractions are taken against currentXP.max here, and a full bar lasts two
            // seconds; for example, 200 to 600 of 1000 fills 0.2 to 0.6 in 0.8 s.
            var oldXP = (float) currentData.oldXP.XP / (float) currentData.currentXP.max;
            var newXP = (float) currentData.currentXP.XP / (float) currentData.currentXP.max;

            float duration = (newXP - oldXP) * 2f;

            // Before the final level the bar fills to full, counted against oldXP.max, from the old
            // fraction on the first pass and from empty after that. On the final level it fills
            // from empty up to currentXP.XP.
            if(addedLevels > 0) {
                // Example: with oldXP 300 of 1000, the first pass fills 0.3 to 1 in 1.4 s while
                // the text counts 300 to 1000. A final pass with currentXP 250 of 800 fills 0 to
                // about 0.31 in about 0.63 s.
                if(animatingLevel != currentData.currentXP.Level) {
                    var startXP = queueCount == 0 ? currentData.oldXP.XP : 0;
                    oldXP = (float) startXP / (float) currentData.oldXP.max;
                    newXP = 1;
                    maxXPLimit = currentData.oldXP.max;
                    duration = (newXP - oldXP) * 2f;
                    DOTween.To(AnimateXPInfo, startXP, currentData.oldXP.max, duration);
                } else {
                    oldXP = 0;
                    maxXPLimit = currentData.currentXP.max;
                    duration = (newXP - oldXP) * 2f;
                    DOTween.To(AnimateXPInfo, 0, currentData.currentXP.XP, duration);
                }
            } else {
                maxXPLimit = currentData.currentXP.max;
                //animate level progress from old value to new value - or from zero to the new value
                DOTween.To(AnimateXPInfo, currentData.oldXP.XP, currentData.currentXP.XP, duration);
            }

            // The fill sound is given the same duration as the tween.
            AudioManager.Instance.PlayXPBarFillSound(duration);

            // The bar jumps to the starting fraction before tweening, so each pass visibly starts
            // from oldXP.
            SetPercentageBar(oldXP);
            percentageBar.DOSizeDelta(new Vector2(percentageBarMaxWidth * newXP, percentageBar.rect.height), duration).SetEase(Ease.OutCirc).OnComplete(AnimationComplete);
        }
    }

    void AnimationComplete() {
        // If the bar was deactivated or disabled mid-fill, no coroutine starts, so the pass chain
        // ends here and isBusy keeps its value.
        if(!gameObject.activeSelf || !enabled) {
            return;
        }
        StartCoroutine(AnimateCompleteDelayed());
    }

    IEnumerator AnimateCompleteDelayed() {
        // At the final level the chain ends: isBusy clears and the indicators show the reached
        // level.
        if(animatingLevel == currentData.currentXP.Level) {
            isBusy = false;
            SetLevelIndicators(animatingLevel);
        } else {
            animatingLevel++;
            SetLevelIndicators(animatingLevel);
            
            PunchLevelIndicators();
            
            maxXPLimit = currentData.currentXP.max;
            // The text and bar drop to zero against the new maximum before the next fill.
            SetXPInfo(0);

            SetPercentageBar(0);

            // The overlay, click wait and wings callback run only for non-static bars that gained
            // levels and have an overlay to show.
            if(!isStatic && unlockGuiState != null && currentData != null && addedLevels > 0) {
                int wings = 0;
                // One reward entry is consumed per level-up, even when it is 0.
                if(wingsRewarded != null && wingsRewardIdx < wingsRewarded.Length) {
                    wings = wingsRewarded[wingsRewardIdx];
                }
                Jets.Log("Lets Animate: " + wings + " @ wingsRewardIdx:" + wingsRewardIdx + ", maX:" + (wingsRewarded != null ? wingsRewarded.Length : 0));
                wingsRewardIdx++;
                
                // Only the first level-up of a level-0 mission announces the next mission; when
                // none exists, it falls back to the level overlay.
                if(isMissionNextUnlock) {
                    var nextType = MissionLibrary.Instance.GetNextUnlockMission(currentData.mission);
                    if(nextType != MissionType.undefined) {
                        unlockGuiState.Show(nextType, wings);
                    } else {
                        Jets.Log("ERROR!: No more missions to unlock... is this oke?");
                        unlockGuiState.Show(animatingLevel, wings);
                    }
                    isMissionNextUnlock = false;
                } else {
                    unlockGuiState.Show(animatingLevel, wings);
                }

                // Blocks until the left mouse button is released, polling once per frame.
                while(!Input.GetMouseButtonUp(0)) {
                    yield return null;
                }

                // The wings animation runs only for a positive reward and is awaited step by step.
                if(wings > 0 && animateWingsCallback != null) {
                    var anim = animateWingsCallback(wings);
                    while(anim.MoveNext()) {
                        yield return anim.Current;
                    }
                }
                
                // Waits for the overlay to finish before the next fill.
                while(unlockGuiState.isBusy) {
                    yield return null;
                }
            } 
            
            // Starts the next pass, which fills from empty because queueCount is now above 0.
            AnimateToNextLevel();
        }
    }
}
