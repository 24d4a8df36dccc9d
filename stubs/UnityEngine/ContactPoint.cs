// Stand-in for Unity's UnityEngine.ContactPoint (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 normal { get { return default; } set { } }
        public Vector3 point { get { return default; } set { } }
    }
}
