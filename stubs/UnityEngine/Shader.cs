// Stand-in for Unity's UnityEngine.Shader (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return default; }
        public static void SetGlobalFloat(string propertyName, float value) { }
    }
}
