// Stand-in for Unity's UnityEngine.RenderSettings (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static float fogEndDistance { get; set; }
    }
}
