/*
 * Pressing K saves a PNG of the screen rendered at superSize times the screen resolution, into a
 * Screenshots folder under the data path, with the size and a timestamp in its name.
 */
using UnityEngine;
using System;

public class HiResScreenShots : MonoBehaviour
{
    public int superSize = 8;

    public static string ScreenShotName(int superSize)
    {
        // A 1920x1080 screen with superSize 8 gives screen_15360x8640_ followed by the timestamp
        // and .png.
        return string.Format("{0}/Screenshots/screen_{1}x{2}_{3}.png",
                             Application.dataPath,
                             Screen.width * superSize, Screen.height * superSize,
                             DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp("k"))
        {
            Application.CaptureScreenshot(ScreenShotName(superSize), superSize);
        }
    }
}
