// Stand-in for Unity's UnityEngine.Resources (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() { return default; }
        public static Object Load(string path) { return default; }
        public static Object Load(string path, Type systemTypeInstance) { return default; }
        public static T Load<T>(string path) { return default; }
        public static ResourceRequest LoadAsync(string path) { return default; }
        public static AsyncOperation UnloadUnusedAssets() { return default; }
    }
}
