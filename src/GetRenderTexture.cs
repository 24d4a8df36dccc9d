/*
 * Pressing R captures the screen into a texture, OnGUI draws it full screen, and Update destroys
 * it about one second later. Update keeps re-arming the timer for as long as no screenshot exists.
 */
using UnityEngine;
using System.Collections;

public class GetRenderTexture : MonoBehaviour
{
    public Texture screenshot;
    private float timer;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            StartCoroutine(ReadTexture());
        }

        if (screenshot != null)
        {
            if (Time.realtimeSinceStartup > timer)
            {
                Jets.Log("remove screenshot");
                // After Destroy, Unity's overloaded null check reports the texture as null, so the
                // else branch arms the timer again from then on.
                Destroy(screenshot);
            }
        }
        else
        {
            // The deadline keeps moving forward until a capture appears; a capture made at 12.0 s
            // is removed once real time passes about 13.0 s.
            timer = Time.realtimeSinceStartup + 1.0f;
        }
    }

    IEnumerator ReadTexture()
    {
        // ReadPixels copies from the frame that has finished rendering, so the read waits for the
        // end of the frame.
        yield return new WaitForEndOfFrame();

        Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        image.Apply();

        screenshot = image;
    }

    private void OnGUI()
    {
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        GUI.skin.box.normal.background = null;
        GUI.skin.box.margin = new RectOffset(0, 0, 0, 0);
        GUI.skin.box.padding = new RectOffset(0, 0, 0, 0);
        GUI.Box(rect, screenshot);
    }
}
