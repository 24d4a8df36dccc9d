// Stand-in for Unity's UnityEngine.Color32 (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Color32
    {
        public Color32(byte r, byte g, byte b, byte a) { }
        public byte b;
        public byte g;
        public byte r;
        public static implicit operator Color(Color32 c) { return default; }
        public static implicit operator Color32(Color c) { return default; }
    }
}
