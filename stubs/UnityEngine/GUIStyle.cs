// Stand-in for Unity's UnityEngine.GUIStyle (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public RectOffset margin { get; set; }
        public GUIStyleState normal { get; set; }
        public RectOffset padding { get; set; }
        public bool stretchHeight { get; set; }
    }
}
