// Stand-in for Unity's UnityEngine.Application (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Application
    {
        public static string dataPath { get; set; }
        public static bool genuine { get; set; }
        public static bool genuineCheckAvailable { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static bool isPlaying { get; set; }
        public static string loadedLevelName { get; set; }
        public static string persistentDataPath { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static int targetFrameRate { get; set; }
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }
        public static void LoadLevel(int index) { }
        public static AsyncOperation LoadLevelAsync(string levelName) { return default; }
        public static void OpenURL(string url) { }
        public static void Quit() { }
    }
}
