/*
 * Tracks a combo counter and shows a mission popup whose message comes from the active mission's
 * combo texts. AddComboScore raises the counter and pushes it to the HUD through the parent given
 * by SetParent, so SetParent must run first. ResetComboScore zeroes the counter, the text index
 * and the interval trigger together. ShowMissionPopup creates the popup under the UI root on first
 * use and sets its icon. It then either plays the popup right away or only when the counter
 * reaches the interval trigger. UpdateMissionPopupFx hides and rewinds the popup once its
 * animation is no longer playing.
 */
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.UI;

public class MissionIncentivesHandler
{

    public string missionPopupFXName;

    private string defaultMissionText;

    /// <summary>
    /// Index into the mission's combo texts; it goes up after each popup and is clamped when a
    /// sequential text is picked.
    /// </summary>
    private int text = 0;
    /// <summary>
    /// Gap between combo popups: after one fires at trigger 2 the next trigger is 2 + 3 = 5, then
    /// 8.
    /// </summary>
    private int comboIntervalMultiplier = 3;

    private int intervalTrigger = 2;
    private int comboScore;
    /// <summary>
    /// Last randomly picked text index for non-combo missions; it starts at -1, which no pick can
    /// equal, so the first pick is never rerolled.
    /// </summary>
    private int oldText = -1;
    private bool comboActive = false;
    private bool isNonComboMission = true;

    private MissionDescriptor activeDescriptor;
    private GameObject missionPopupFX;
    private Animation anim;
    private HUDGuiState parent;

    public MissionIncentivesHandler()
    {
        defaultMissionText = DictionaryManager.Instance.GetText("MissionCombo_Default", true);
    }

    public void SetParent(HUDGuiState parent)
    {
        this.parent = parent;
    }

    public void AddComboScore(int amount, bool isNonComboMission = false)
    {
        comboScore += amount;
        // The stored flag later decides in PlayMissionPopupFX whether the text is picked in order
        // or at random.
        this.isNonComboMission = isNonComboMission;

        if(!isNonComboMission)
        {
            // comboActive stops the sound from playing again until ResetComboScore clears it, so
            // it plays once per chain.
            if(comboScore == 2 && !comboActive)     //just checks if combo level has reached 2 
            {
                comboActive = true;
                AudioManager.Instance.ComboGainedSound();
            }
            parent.missionRelatedUIHandler.SetComboScore(comboScore);
        }
        
        
    }

    public void ResetComboScore()
    {
        comboScore = 0;     //Reset combo level 
        text = 0;
        // Restores the first trigger so the next chain's popup fires again at score 2.
        intervalTrigger = 2;

        parent.missionRelatedUIHandler.SetComboScore(comboScore);

        if(comboActive)
        {
            comboActive = false;
            AudioManager.Instance.ComboLostSound();
        }
    }

    public void ShowMissionPopup(Sprite icon,bool checkForCombo = false)
    {
        //Load missionPopupFX prefab
        if(missionPopupFX == null)
        {
            // Created once and kept; later calls reuse the same instance.
            missionPopupFX = (GameObject)Object.Instantiate(Resources.Load("Missions/r_MissionIncentivePopup"));
            RectTransform fxRect = missionPopupFX.GetComponent<RectTransform>();
            GameObject uiRoot = GameObject.Find("r_UIRoot");
            // If the root is not found, the popup stays unparented and is not centered.
            if(uiRoot != null)
            {
                fxRect.SetParent(uiRoot.transform);
                UGuiHelper.CenterAndMaximize(fxRect);
            }            
        }

        if(missionPopupFX !=null )
        {
            Image iconImage = UGuiHelper.GetComponentInChild<Image>(missionPopupFX,"r_MissionIcon");
            if(iconImage != null)
            {
                iconImage.sprite = icon;
            }
        }
        //this gets true for world buildings, where you have to intercept three in a row, named combo 

        if (checkForCombo)
        {
            CheckIfPlay();
        }
        else
        {
            ShowNextIncentive();
        }

    }

    private void CheckIfPlay()
    {
        // Exact equality: with one point per hit, popups fire at scores 2, 5, 8 and so on; scores
        // in between only log.
        if(comboScore == intervalTrigger)    //things like enemies,rings etc.  give your score a boost and can be play everytime(no cooldown)
        {
            PlayMissionPopupFX();
            text++;

            intervalTrigger = comboScore + comboIntervalMultiplier;
        }
        else
        {
            Jets.Log("comboScore: " + comboScore + ", intervalTrigger: " + intervalTrigger);
        }
    }

     private void ShowNextIncentive()
    {
        PlayMissionPopupFX();
        text++;
    }

    private void PlayMissionPopupFX()
    {

        if (missionPopupFX == null)
        {
            Debug.LogError("PlayMissionPopupFX ERROR: missionPopupFX null!");
            return;
        }

        // Fetched once and then cached for the rest of this handler's life.
        if(activeDescriptor == null)
        {
            activeDescriptor = GameplayAccesPoint.Instance.missionController.GetActiveDescriptor();
        }
 
        missionPopupFX.gameObject.SetActive(true);

        Text missionText = missionPopupFX.gameObject.GetComponentInChildren<Text>();

        if(missionText == null || activeDescriptor == null)
        {
            Debug.LogError("PlayMissionPopupFX ERROR: missionText!");
            return;
        }

        string[] currentTriggerText = SelectorItemHelper.GetMissionComboTexts(activeDescriptor.type);

        if(currentTriggerText == null || currentTriggerText.Length == 0)
        {
            //Default 
            missionText.text = defaultMissionText;
        }
        else
        {
            if(!isNonComboMission)
            {
                // Clamping repeats the last text once the index passes the end, e.g. with 3 texts
                // the indices used are 0, 1, 2, 2, 2.
                text = Mathf.Clamp(text,0,currentTriggerText.Length - 1);

                missionText.text = currentTriggerText[text];
            }
            else
            {
                int newText = oldText;
                // Rerolls while the pick equals the previous one, at most 5 times; with a single
                // text the pick is always 0 and repeats.
                for(int i = 0; oldText == newText && i < 5; ++i)    //time limit of 5 attempts in case len of texts is very small
                {
                    newText = Random.Range(0,currentTriggerText.Length);    //Here Max is exclusive
                }

                missionText.text = currentTriggerText[newText];
                oldText = newText;
            }
        }
        

        // Cached so UpdateMissionPopupFx can poll whether it is still playing.
        anim = missionPopupFX.GetComponentInChildren<Animation>();

        if(anim != null)
        {
            AnimationHelper.PlayFirstAvailableAnimation(anim,WrapMode.Once);
        }

    }

    //from jets controller
    public void UpdateMissionPopupFx()
    {
        // Keeps the popup visible while it animates; with no animation found, every call hides it.
        if (anim != null && anim.isPlaying)
        {
            return;
        }

        ResetMissionPopupFX();
    }

    private void ResetMissionPopupFX()
    {
        if (missionPopupFX != null)
        {
            missionPopupFX.SetActive(false);
        }
        if (anim != null)
        {
            // Rewinding lets the next play start from the first frame.
            anim.Rewind();
        }
    }
}
