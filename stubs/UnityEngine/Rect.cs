// Stand-in for Unity's UnityEngine.Rect (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
        public float height { get { return default; } set { } }
        public float width { get { return default; } set { } }
        public float x { get { return default; } set { } }
        public float y { get { return default; } set { } }
        public float yMax { get { return default; } set { } }
        public float yMin { get { return default; } set { } }
        public bool Contains(Vector2 point) { return default; }
        public bool Contains(Vector3 point) { return default; }
    }
}
