// Stand-in for Unity's UnityEngine.Vector4 (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Vector4
    {
        public float magnitude { get { return default; } set { } }
        public static implicit operator Vector3(Vector4 v) { return default; }
        public static implicit operator Vector4(Vector3 v) { return default; }
    }
}
