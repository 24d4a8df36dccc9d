using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs once at startup. On Android it rescales the screen into roughly the 960x540 to 1280x720
/// range, then loads scene 1; with drawDebug it stays alive to show the labels.
/// </summary>
public class ResolutionChanger : MonoBehaviour
{
    int originalWidth;
    int originalHeight;
    float highestRatio;
    public bool drawDebug = false;
    public int waitFrames = 15;//try 30 for long loading times
    string scaling = "No scaling";
    public bool isResized = true;

    // Use this for initialization
    IEnumerator Start()
    {
        // Two frame ends pass before Screen.currentResolution is read, so the value is taken after
        // the first frames have rendered.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // isResized starts true, so non-Android platforms and Android screens already in range
        // also take the delayed path. Only Android screens under 800x480 load at once.
        if (ChangeScreenResolution())
            StartCoroutine(LoadMainMenuAfter(waitFrames));
        else
            Application.LoadLevel(1);
        // Kept across the scene load only for debugging, so OnGUI can still draw its labels in the
        // main menu.
        if (drawDebug)
            DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Changes resolution to scale graphics dynamically.
    /// </summary>
    /// <returns><c>true</c>, if ratio applied, <c>false</c> otherwise.</returns>
    bool ChangeScreenResolution()
    {

        //gets the final screen resolution and saves into the variable. this should ensure accuracy even with tablets
        Resolution currentScreenResolution = Screen.currentResolution;

        //save original window size to variables
        originalHeight = currentScreenResolution.height;
        originalWidth = currentScreenResolution.width;
        
        //only changes res on mobile devices. don't mess with PC/Mac/Linux
        if (Application.platform == RuntimePlatform.Android)
        {
            //Downscaling - determine which ratio of the screen is smallest, then scale image by that to resize equally
            if (currentScreenResolution.width < 800 || currentScreenResolution.height < 480)
            {
                //failsafe to disable scaling, simply load the scene
                isResized = false;
            }
            else if (currentScreenResolution.width > 1280 || currentScreenResolution.height > 720)
            {
                // Min keeps both sides within 1280x720. Example: 1920x1080 gives min(0.667, 0.667)
                // and 1280x720; 1280x800 gives min(1.0, 0.9) = 0.9 and 1152x720.
                highestRatio = Mathf.Min(((float)1280 / (float)currentScreenResolution.width), ((float)720 / (float)currentScreenResolution.height));
                ResizeToRatio(highestRatio);
            }
            //Upscaling - if the dpi is really high and not many pixels, scale the game up. this will help fix small text issues.
            else if (currentScreenResolution.width < 960 || currentScreenResolution.height < 540)
            {
                // Max brings the short side up to at least 960x540. Example: 900x540 gives
                // max(1.067, 1.0) and about 960x576.
                highestRatio = Mathf.Max(((float)960 / (float)currentScreenResolution.width), ((float)540 / (float)currentScreenResolution.height));
                ResizeToRatio(highestRatio);
            }
        }
        return isResized;
    }

    void ResizeToRatio(float ratio){
		Resolution currentScreenResolution = Screen.currentResolution;
        int newWidth = (int)(currentScreenResolution.width * highestRatio);
        int newHeight = (int)(currentScreenResolution.height * highestRatio);
        scaling = "scaling to: " + newWidth + " - " + newHeight;
        Screen.SetResolution(newWidth, newHeight, true);
        isResized = true;
    }

    /// <summary>
    /// Draws the debug labels, mostly for checking if this class is working as expected.
    /// </summary>
    void OnGUI()
    {
        // Hidden when scaling was refused for a too-small screen, because isResized is false then.
        if (drawDebug && isResized)
        {
            GUI.depth = -100000;
            GUI.Label(new Rect(Screen.width / 2, 50, 200, 200), "Origional res: " + originalWidth + " - " + originalHeight);
            GUI.Label(new Rect(Screen.width / 2, 100, 200, 200), "Current screen size: " + Screen.width + " - " + Screen.height);
            GUI.Label(new Rect(Screen.width / 2, 150, 200, 200), "Ratio: " + highestRatio + " scaling mode: " + scaling);
        }
    }

    /// <summary>
    /// Loads the main menu only after waiting. This is used to hold off loading the main menu until the screen size change has occurred
    /// </summary>
    /// <param name="waitFrames">Wait frames.</param>
    IEnumerator LoadMainMenuAfter(int waitFrames)
    {
        // Post-decrement yields exactly waitFrames times; 15 waits 15 frame ends, and 0 or less
        // loads at once.
        while (waitFrames-- > 0)
            yield return new WaitForEndOfFrame();
        
        Application.LoadLevel(1);
    }
}
