// Stand-in for Unity's UnityEngine.Color (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Color
    {
        public Color(float r, float g, float b) { }
        public Color(float r, float g, float b, float a) { }
        public float a;
        public static Color blue { get; set; }
        public static Color clear { get; set; }
        public static Color cyan { get; set; }
        public static Color green { get; set; }
        public static Color grey { get; set; }
        public static Color magenta { get; set; }
        public static Color red { get; set; }
        public static Color white { get; set; }
        public static bool operator !=(Color lhs, Color rhs) { return default; }
        public static bool operator ==(Color lhs, Color rhs) { return default; }
        public static Color operator *(Color a, float b) { return default; }
        public static Color operator +(Color a, Color b) { return default; }
        public static Color operator -(Color a, Color b) { return default; }
        public static Color operator /(Color a, float b) { return default; }
    }
}
