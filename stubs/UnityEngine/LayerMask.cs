// Stand-in for Unity's UnityEngine.LayerMask (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct LayerMask
    {
        public static string LayerToName(int layer) { return default; }
        public static int NameToLayer(string layerName) { return default; }
        public static implicit operator LayerMask(int intVal) { return default; }
        public static implicit operator int(LayerMask mask) { return default; }
    }
}
