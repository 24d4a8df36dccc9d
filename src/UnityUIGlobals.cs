/*
 * Shared values for setting up UI canvases and their CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;
public static class UnityUIGlobals
{
    public static class CanvasScalerSettings
    {
        public static CanvasScaler.ScaleMode uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        /// <summary>
        /// Scaling with screen size against a 640 by 960 reference with a match of 0.5 weighs width
        /// and height equally.
        /// </summary>
        public static Vector2 referenceResolution = new Vector2(640.0f, 960.0f);
        public static CanvasScaler.ScreenMatchMode screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        public static float matchWidthOrHeight = 0.5f;
    }
    public static class CanvasSettings
    {
        public const RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public const bool pixelPerfect = false;	// doesnt work for text :(
    }
}
