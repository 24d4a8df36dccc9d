/*
 * Runs a full-screen panel transition in three coroutine phases. The phases share the panel,
 * animation, argument and screenshot fields, so they depend on running in order: Before, Do,
 * After. BeforeTransition finds or loads the canvas and fills the two player labels from the state
 * data. For clips whose name contains "Close", it also places a screenshot behind the panel.
 * DoTransition brings the canvas to the front, plays the named clip and waits Args.Duration of
 * real time. AfterTransition waits for the clip to end, then destroys the screenshot objects and,
 * if asked, the panel.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using static UnityEngine.Object;

[Serializable]
public class PanelTransition : TransitionType<PanelTransitionArgs>
{
    GameObject panelGameObject;
    Animation panelAnimation;
    PanelTransitionArgs panelArgs;
    Camera panelCamera;
    Canvas panelCanvas;
    RawImage screenshotHolder;
    Texture2D screenshotTexture;

    void SetAlpha(float newAlpha)
    {
        Color blameScreenCoverMaterialColor = meshRenderer.material.color;

        blameScreenCoverMaterialColor.a = newAlpha;

        meshRenderer.material.color = blameScreenCoverMaterialColor;
    }

    public override IEnumerator BeforeTransition()
    {
        // An existing canvas is reused by name. Otherwise it is instantiated and renamed to the
        // resource name, dropping Unity's "(Clone)" suffix, so this Find matches it next time.
        panelGameObject = GameObject.Find("r_TransitionCanvas");

        if (panelGameObject == null)
        {
            string path = "Transitions/r_TransitionCanvas";
            GameObject resource = Resources.Load(path) as GameObject;

            if (resource != null)
            {
                panelGameObject = Instantiate(resource) as GameObject;
                
                panelGameObject.name = resource.name;

                Debug.Log("PanelTransition succes: " + path, panelGameObject);
            }
            else
            {
                Debug.LogError("PanelTransition Error: " + path);
                // Without a canvas the phase ends here; DoTransition then logs its error because
                // panelAnimation stays null.
                yield break;
            }
        }

        if (panelGameObject != null)
        {
            // Keeps the canvas across scene loads and moves it to the end of its sibling list so
            // it draws over earlier siblings.
            DontDestroyOnLoad(panelGameObject);
            panelGameObject.transform.SetAsLastSibling();
            panelAnimation = panelGameObject.GetComponent<Animation>();
            
            panelCanvas = panelGameObject.GetComponent<Canvas>();
        }

        // Player data / names
        string name1 = "default 1";
        string name2 = "default 2";
        TransitionPlayersData data = null;

        // When StateData is not TransitionPlayersData, an error is logged and the "default
        // 1"/"default 2" names are shown instead.
        if (StateData != null && StateData is TransitionPlayersData)
        {
            data = (TransitionPlayersData)StateData;
        }

        if (data == null)
        {
            Jets.LogError("State data not found!");
        }
        else
        {
            name1 = data.Player1Name;
            name2 = data.Player2Name;
        }

        // Each label gets a localized prefix followed by the player name. A label missing from the
        // panel is skipped.
        Text topLabel = GameObjectHelper.FindChildComponentByName<Text>(panelGameObject, "r_TopLabel");
        if (topLabel != null)
        {
            topLabel.text = DictionaryManager.Instance.GetText("TransitionPlayer1", true) + name1;
        }

        Text bottomLabel = GameObjectHelper.FindChildComponentByName<Text>(panelGameObject, "r_BottomLabel");
        if (bottomLabel != null)
        {
            bottomLabel.text = DictionaryManager.Instance.GetText("TransitionPlayer2", true) + name2;
        }

        if (Args != null && Args is PanelTransitionArgs)
        {
            panelArgs = (PanelTransitionArgs)Args;

            if (panelArgs != null && panelArgs.PanelAnimation == "LoadingTransitionClose")
            {
            }
        }

        // A screenshot is layered in only for clips whose name contains "Close", and only with
        // both state data and a canvas present.
        if (panelArgs != null && panelArgs.PanelAnimation.Contains("Close") &&
            data != null && data.screenshot != null && panelCanvas != null)
        {
            // Create a rect and add a texture to it
            GameObject screenshotObj = new GameObject("screenshotHolder", typeof(RectTransform), typeof(RawImage));
            DontDestroyOnLoad(screenshotObj);
            RectTransform screenRect = screenshotObj.GetComponent<RectTransform>();
            screenshotHolder = screenshotObj.GetComponent<RawImage>();

            // Setup the rect
            screenRect.SetParent(panelCanvas.transform);
            // Moving it to the first sibling makes the screenshot draw behind the panel's other
            // children.
            screenRect.SetAsFirstSibling();
            screenRect.position = Vector3.zero;
            screenRect.anchoredPosition = Vector2.zero;
            // The size is set to Screen.width by Screen.height in canvas units.
            screenRect.sizeDelta = new Vector2((float)Screen.width, (float)Screen.height);

            // Load the screenshot onto the rawimage
            screenshotHolder.texture = screenshotTexture = data.screenshot;
        }
    }

    public override IEnumerator DoTransition()
    {        
        // Show Canvas
        if (panelGameObject != null)
        {
            panelGameObject.transform.SetAsLastSibling(); // make last sibling so the transition appears in front of all the other current UI
        }
        if (panelCanvas != null)
        {
            panelCanvas.enabled = false;
            panelCanvas.enabled = true;
        }

        // For clips whose name contains "Open", playback is held for three frames.
        if (panelArgs != null && panelArgs.PanelAnimation.Contains("Open"))
        {
            yield return null;
            yield return null;
            yield return null;
        }

        // Start animation
        if (panelAnimation != null && panelArgs != null && panelArgs.PanelAnimation != null)
        {
            panelAnimation.Play(panelArgs.PanelAnimation);
        }
        
        else
        {
            Jets.LogError("PanelTransition = DoTransition SOMETHING IS NULL!!");
        }

        if (Args != null)
        {
            // Display
            float targetTime = Time.realtimeSinceStartup + Args.Duration;
            while (Time.realtimeSinceStartup < targetTime)
            {
                yield return null;
            }
        }        
    }

    public override IEnumerator AfterTransition()
    {    
        // This can wait beyond Args.Duration if the clip is longer.
        while (panelAnimation != null && panelAnimation.isPlaying)
        {
            yield return null;
        }

        if (screenshotTexture != null)
        {
            // Cleanup and clear
            Destroy(screenshotTexture);
        }
        if (screenshotHolder != null)
        {
            Destroy(screenshotHolder.gameObject);
        }

        // Otherwise the panel stays alive across scenes and is found again by name on the next
        // transition.
        if (panelArgs != null && panelArgs.HideAtAnimationFinish)
        {
            Destroy(panelGameObject);
        }
    }
}
