// Stand-in for Unity's UnityEngine.GUISkin (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; }
        public GUIStyle button { get; set; }
        public GUIStyle textField { get; set; }
    }
}
