// Stand-in for Unity's UnityEngine.GUILayout (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return default; }
        public static void EndArea() { }
        public static void EndHorizontal() { }
        public static void EndVertical() { }
        public static GUILayoutOption ExpandHeight(bool expand) { return default; }
        public static GUILayoutOption Height(float height) { return default; }
        public static string TextField(string text, params GUILayoutOption[] options) { return default; }
    }
}
