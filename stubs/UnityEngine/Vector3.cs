// Stand-in for Unity's UnityEngine.Vector3 (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Vector3
    {
        public Vector3(float x, float y) { }
        public Vector3(float x, float y, float z) { }
        public float x;
        public float y;
        public float z;
        public static Vector3 down { get; set; }
        public static Vector3 forward { get; set; }
        public static Vector3 left { get; set; }
        public float magnitude { get { return default; } set { } }
        public Vector3 normalized { get { return default; } set { } }
        public static Vector3 one { get; set; }
        public static Vector3 right { get; set; }
        public float sqrMagnitude { get { return default; } set { } }
        public static Vector3 up { get; set; }
        public static Vector3 zero { get; set; }
        public static float Angle(Vector3 from, Vector3 to) { return default; }
        public static Vector3 Cross(Vector3 lhs, Vector3 rhs) { return default; }
        public static float Distance(Vector3 a, Vector3 b) { return default; }
        public static float Dot(Vector3 lhs, Vector3 rhs) { return default; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return default; }
        public void Normalize() { }
        public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) { return default; }
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta) { return default; }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return default; }
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) { return default; }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return default; }
        public static Vector3 operator *(Vector3 a, float d) { return default; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return default; }
        public static Vector3 operator -(Vector3 a) { return default; }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return default; }
        public static Vector3 operator /(Vector3 a, float d) { return default; }
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { return default; }
    }
}
