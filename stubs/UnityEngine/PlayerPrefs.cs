// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        public static void DeleteAll() { }
        public static void DeleteKey(string key) { }
        public static float GetFloat(string key) { return default; }
        public static int GetInt(string key) { return default; }
        public static string GetString(string key) { return default; }
        public static string GetString(string key, string defaultValue) { return default; }
        public static bool HasKey(string key) { return default; }
        public static void Save() { }
        public static void SetFloat(string key, float value) { }
        public static void SetInt(string key, int value) { }
        public static void SetString(string key, string value) { }
    }
}
