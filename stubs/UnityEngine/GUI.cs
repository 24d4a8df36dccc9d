// Stand-in for Unity's UnityEngine.GUI (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class GUI
    {
        public static int depth { get; set; }
        public static GUISkin skin { get; set; }
        public static void Box(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, Texture image, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
    }
}
