// Stand-in for Unity's UnityEngine.Random (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Random
    {
        public static float Range(float min, float max) { return default; }
        public static int Range(int min, int max) { return default; }
    }
}
