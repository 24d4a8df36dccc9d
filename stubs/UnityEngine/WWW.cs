// Stand-in for Unity's UnityEngine.WWW (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url, WWWForm form) { }
        public string error { get; set; }
        public bool isDone { get; set; }
        public string text { get; set; }
        public static string EscapeURL(string s) { return default; }
    }
}
