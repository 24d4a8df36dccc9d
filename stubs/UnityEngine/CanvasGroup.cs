// Stand-in for Unity's UnityEngine.CanvasGroup (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha { get; set; }
        public bool blocksRaycasts { get; set; }
        public bool interactable { get; set; }
    }
}
