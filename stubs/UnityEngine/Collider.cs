// Stand-in for Unity's UnityEngine.Collider (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Bounds bounds { get; set; }
        public bool enabled { get; set; }
        public bool isTrigger { get; set; }
    }
}
