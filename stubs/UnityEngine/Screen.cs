// Stand-in for Unity's UnityEngine.Screen (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Screen
    {
        public static Resolution currentResolution { get; set; }
        public static float dpi { get; set; }
        public static int height { get; set; }
        public static int sleepTimeout { get; set; }
        public static int width { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }
}
