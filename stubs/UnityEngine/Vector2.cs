// Stand-in for Unity's UnityEngine.Vector2 (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Vector2
    {
        public Vector2(float x, float y) { }
        public float x;
        public float y;
        public static Vector2 one { get; set; }
        public static Vector2 right { get; set; }
        public float sqrMagnitude { get { return default; } set { } }
        public static Vector2 up { get; set; }
        public static Vector2 zero { get; set; }
        public static Vector2 operator *(float d, Vector2 a) { return default; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return default; }
        public static Vector2 operator -(Vector2 a) { return default; }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return default; }
        public static implicit operator Vector2(Vector3 v) { return default; }
        public static implicit operator Vector3(Vector2 v) { return default; }
    }
}
