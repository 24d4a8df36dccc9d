// Stand-in for Unity's UnityEngine.UI.Image (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public float eventAlphaThreshold { get; set; }
        public float fillAmount { get; set; }
        public bool fillCenter { get; set; }
        public bool fillClockwise { get; set; }
        public Image.FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public Sprite sprite { get; set; }
        public enum FillMethod {  }
    }
}
