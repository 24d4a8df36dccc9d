// Stand-in for Unity's UnityEngine.Matrix4x4 (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00;
        public float m11;
        public float m22;
        public Matrix4x4 inverse { get { return default; } set { } }
        public Vector4 GetColumn(int index) { return default; }
        public Vector3 MultiplyPoint(Vector3 point) { return default; }
        public Vector3 MultiplyVector(Vector3 vector) { return default; }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return default; }
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs) { return default; }
    }
}
