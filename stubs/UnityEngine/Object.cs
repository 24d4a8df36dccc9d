// Stand-in for Unity's UnityEngine.Object (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        public static void Destroy(Object obj) { }
        public static void Destroy(Object obj, float t) { }
        public static void DestroyImmediate(Object obj) { }
        public static void DontDestroyOnLoad(Object target) { }
        public static Object FindObjectOfType(Type type) { return default; }
        public static T FindObjectOfType<T>() { return default; }
        public static T[] FindObjectsOfType<T>() { return default; }
        public int GetInstanceID() { return default; }
        public static Object Instantiate(Object original) { return default; }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return default; }
        public static T Instantiate<T>(T original) { return default; }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) { return default; }
        public static bool operator !=(Object x, Object y) { return default; }
        public static bool operator ==(Object x, Object y) { return default; }
        public static implicit operator bool(Object exists) { return default; }
    }
}
