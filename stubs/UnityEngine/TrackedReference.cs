// Stand-in for Unity's UnityEngine.TrackedReference (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class TrackedReference
    {
        public static bool operator !=(TrackedReference x, TrackedReference y) { return default; }
        public static bool operator ==(TrackedReference x, TrackedReference y) { return default; }
    }
}
