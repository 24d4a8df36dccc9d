// Stand-in for Unity's UnityEngine.RaycastHit (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get { return default; } set { } }
        public float distance { get { return default; } set { } }
        public Vector3 point { get { return default; } set { } }
    }
}
