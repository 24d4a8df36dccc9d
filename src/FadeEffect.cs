/*
 * Draws a full-screen tinted overlay with IMGUI and moves its colour toward a target at a fixed
 * per-second rate, raising FadeOutFinished or FadeInFinished once the target is reached. StartFade
 * sets the target and the rate, and FadeIn and FadeOut choose white or clear endpoints plus a
 * direction flag. OnGUI both advances the colour and draws it through a one-pixel texture.
 */
#pragma warning disable 0219
// ReSharper disable RedundantAssignment
// ReSharper disable InconsistentNaming

using UnityEngine;

[AddComponentMenu("Image Effects/FadeOut"), RequireComponent(typeof (Camera))]
public class FadeEffect : MonoBehaviour
{
	public delegate void OnFadeEvent(FadeEffect e);
	public event OnFadeEvent FadeOutFinished;
	public event OnFadeEvent FadeInFinished;

	public Color FadeColor = Color.white;
	public bool FadeGUI = true;
	public float FadeLerp;
	public float FadeTime = 1.5f;

    public Color alphaColor = Color.white;

    private bool isFadingIn;
    private bool isFadingOut;
	private Texture2D m_FadeTexture;
	private Color m_CurrentScreenOverlayColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private readonly GUIStyle m_BackgroundStyle = new GUIStyle();
	private Color m_DeltaColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private int m_FadeGUIDepth = -1000;
	private Color m_TargetScreenOverlayColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	public void Start()
	{
		m_FadeTexture = new Texture2D(1, 1);
		m_BackgroundStyle.normal.background = m_FadeTexture;
		SetScreenOverlayColor(m_CurrentScreenOverlayColor);
	}

	private void OnGUI()
	{
		if (m_CurrentScreenOverlayColor != m_TargetScreenOverlayColor)
		{
			// Snaps to the target once the remaining alpha gap is smaller than this step; e.g.
			// fading out over 1.5 s gives about 0.667 per second, so at 0.02 s per call a step is
			// 0.0133, and a smaller gap ends the fade.
			if (Mathf.Abs(m_CurrentScreenOverlayColor.a - m_TargetScreenOverlayColor.a) <
			    Mathf.Abs(m_DeltaColor.a)*Time.deltaTime)
			{
				m_CurrentScreenOverlayColor = m_TargetScreenOverlayColor;
				SetScreenOverlayColor(m_CurrentScreenOverlayColor);
				m_DeltaColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			} 
            else
				SetScreenOverlayColor(m_CurrentScreenOverlayColor + m_DeltaColor*Time.deltaTime);
		}
	    else if (isFadingOut)
	    {
	        if (FadeOutFinished != null)
	            FadeOutFinished(this);

	        isFadingOut = false;
	    }
	    else if (isFadingIn)
	    {
	        if (FadeInFinished != null)
	            FadeInFinished(this);

	        isFadingIn = false;
	    }

		if (m_CurrentScreenOverlayColor.a > 0)
		{
			GUI.depth = m_FadeGUIDepth;
			// The rect starts 10 pixels off the top-left and ends at the right and bottom screen
			// edges; the style stretches the 1x1 texture over it, and the low GUI.depth draws it
			// above other GUI.
			GUI.Label(new Rect(-10, -10, Screen.width + 10, Screen.height + 10), m_FadeTexture, m_BackgroundStyle);
		}
	}

	public void SetScreenOverlayColor(Color newScreenOverlayColor)
	{
		m_CurrentScreenOverlayColor = newScreenOverlayColor;
        m_FadeTexture.SetPixel(0, 0, m_CurrentScreenOverlayColor);
        
        m_FadeTexture.Apply();
	}

	public void StartFade(Color newScreenOverlayColor, float fadeDuration)
	{
        // A zero or negative duration sets the colour and the target at once, with no per-second
        // change.
        if (fadeDuration <= 0)
		{
			m_TargetScreenOverlayColor = newScreenOverlayColor;
			m_DeltaColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			SetScreenOverlayColor(newScreenOverlayColor);
		}
		else
		{
			m_TargetScreenOverlayColor = newScreenOverlayColor;
			m_DeltaColor = (m_TargetScreenOverlayColor - m_CurrentScreenOverlayColor)/fadeDuration;
		}
	}

	[ContextMenu("FadeIn")]
	public void FadeIn()
	{
        m_CurrentScreenOverlayColor = Color.white;
		StartFade(Color.clear, FadeTime);
        isFadingIn = true;
        isFadingOut = false;
	}

	[ContextMenu("FadeOut")]
	public void FadeOut()
	{
        m_CurrentScreenOverlayColor = Color.clear;
        StartFade(Color.white, FadeTime);
        isFadingIn = false;
        isFadingOut = true;
	}

	public static float EaseInOutQ(float t, float b, float c, float d)
	{
		float retVal;

		// Quadratic ease with t the time, b the start, c the change and d the duration; e.g.
		// t=0.25, d=1 gives 0.125c, and t=0.5 gives 0.5c.
		if ((t /= d/2) < 1)
		{
			retVal = c/2*t*t + b;
		}
		else
		{
			float dec = --t;
			retVal = (float) (-c/2*(dec*(t - 2) - 1) + b);
		}

		return retVal;
	}

	private void OnDestroy()
	{
		if (FadeInFinished != null)
			FadeInFinished(this);
	}
}
