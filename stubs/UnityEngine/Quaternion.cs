// Stand-in for Unity's UnityEngine.Quaternion (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public static Quaternion identity { get; set; }
        public static Quaternion Euler(Vector3 euler) { return default; }
        public static Quaternion Euler(float x, float y, float z) { return default; }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return default; }
        public static Quaternion LookRotation(Vector3 forward) { return default; }
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) { return default; }
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) { return default; }
        public static Vector3 operator *(Quaternion rotation, Vector3 point) { return default; }
    }
}
