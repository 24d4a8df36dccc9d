/*
 * Plays a quick shrink-and-return scale pulse on a UI element when a Button on it or under it is
 * clicked, then hands off to the inherited delayed callback. Start subscribes the click handler
 * and caches the RectTransform. The handler may play a sound, then starts the Animate coroutine. A
 * static busy flag lets only one pulse run at a time across all instances. A static timestamp set
 * by Interupt cuts a running pulse short and skips its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AnimateOnBtnPress : DelayedCallback
{
    /// <summary>
    /// Static, so it is shared by every instance: while any pulse runs, clicks on all other buttons
    /// are ignored.
    /// </summary>
    static bool aniScriptBusy = false;

    private RectTransform myRect;
    private bool isBusy = false;

    public float duration = 0.15f;
    public Vector3 targetScale = new Vector3(0.85f, 0.85f, 0.85f);

    //////
    // Interupt
    /////
    
    static float releaseTimeStamp = -1f;
    public static void Interupt(float duration)
    {
        // Uses unscaled real time, so timeScale does not stretch the window; Interupt(0.5f) at 10
        // s makes IsInterupted true until 10.5 s.
        releaseTimeStamp = Time.realtimeSinceStartup + duration;
    }
    public bool IsInterupted
    {
        get{
            return Time.realtimeSinceStartup < releaseTimeStamp;
        }
    }

    void Start()
    {
        Button myBtn = this.gameObject.GetComponentInChildren<Button>();

        if (myBtn != null)
        {                
            myBtn.onClick.AddListener(StartFeedbackAnimation);
        }

        myRect = this.gameObject.GetComponent<RectTransform>();
    }

    void OnDisable()
    {
        // Clears the shared flag too, so a pulse stopped by deactivation does not lock every other
        // button.
        if (isBusy)
        {
            isBusy = aniScriptBusy = false;
        }
    }

    void StartFeedbackAnimation()
    {
        if (aniScriptBusy || isBusy || !enabled)
        {
            return;
        }

        // Play sound
        if (playButtonSound)
        {
            AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, soundKey);
        }
        
        StartCoroutine( Animate() );
    }

    IEnumerator Animate()
    {
        if (myRect == null)
        {
            yield break;
        }

        isBusy = aniScriptBusy = true;

        float lerpT = 0;
        Vector3 startScale = myRect.localScale;

        do {

            // Check interupt
            lerpT += Time.deltaTime / duration;
            if (IsInterupted)
            {
                lerpT = 1f;
            }

            // Forms a triangle: lerpT 0.25 gives 0.5, 0.5 gives 1 (full target scale), 0.75 gives
            // 0.5 and 1 gives 0, so the pulse ends back on the start scale.
            float lerpBounce = lerpT * 2;
            if (lerpT > 0.5f)
            {
                lerpBounce = Mathf.Clamp01(1 - (lerpBounce - 1));
            }

            myRect.localScale = Vector3.Lerp(startScale, targetScale, lerpBounce); 

            yield return null;

        } while (lerpT < 1);
        
        // Callback to inform script complete
        isBusy = aniScriptBusy = false;
        
        // An interrupted pulse finishes silently and never fires its callback.
        if(!IsInterupted)
            InvokeDelayedCallback();
        
        
    }
}
