// Stand-in for Unity's UnityEngine.Bounds (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { }
        public Vector3 center { get { return default; } set { } }
        public Vector3 extents { get { return default; } set { } }
        public Vector3 max { get { return default; } set { } }
        public Vector3 min { get { return default; } set { } }
        public Vector3 size { get { return default; } set { } }
    }
}
