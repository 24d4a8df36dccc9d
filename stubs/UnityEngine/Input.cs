// Stand-in for Unity's UnityEngine.Input (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Input
    {
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static float GetAxisRaw(string axisName) { return default; }
        public static bool GetKeyDown(KeyCode key) { return default; }
        public static bool GetKeyDown(string name) { return default; }
        public static bool GetKeyUp(KeyCode key) { return default; }
        public static bool GetKeyUp(string name) { return default; }
        public static bool GetMouseButton(int button) { return default; }
        public static bool GetMouseButtonDown(int button) { return default; }
        public static bool GetMouseButtonUp(int button) { return default; }
    }
}
