// Stand-in for Unity's UnityEngine.Mathf (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Mathf
    {
        public static float Deg2Rad;
        public static float PI;
        public static float Abs(float f) { return default; }
        public static int Abs(int value) { return default; }
        public static float Acos(float f) { return default; }
        public static bool Approximately(float a, float b) { return default; }
        public static float Atan2(float y, float x) { return default; }
        public static float Ceil(float f) { return default; }
        public static int CeilToInt(float f) { return default; }
        public static float Clamp(float value, float min, float max) { return default; }
        public static int Clamp(int value, int min, int max) { return default; }
        public static float Clamp01(float value) { return default; }
        public static float Cos(float f) { return default; }
        public static float Floor(float f) { return default; }
        public static int FloorToInt(float f) { return default; }
        public static float Lerp(float a, float b, float t) { return default; }
        public static float Max(float a, float b) { return default; }
        public static float Max(params float[] values) { return default; }
        public static int Max(int a, int b) { return default; }
        public static float Min(float a, float b) { return default; }
        public static int Min(int a, int b) { return default; }
        public static float Round(float f) { return default; }
        public static float Sin(float f) { return default; }
        public static float Sqrt(float f) { return default; }
    }
}
