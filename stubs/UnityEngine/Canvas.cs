// Stand-in for Unity's UnityEngine.Canvas (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; }
    }
}
