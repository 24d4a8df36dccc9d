// Stand-in for Unity's UnityEngine.UI.CanvasScaler (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
        public Vector2 referenceResolution { get; set; }
        public CanvasScaler.ScreenMatchMode screenMatchMode { get; set; }
        public CanvasScaler.ScaleMode uiScaleMode { get; set; }
        public enum ScaleMode { ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight }
    }
}
