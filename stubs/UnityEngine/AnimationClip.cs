// Stand-in for Unity's UnityEngine.AnimationClip (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class AnimationClip : Motion
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }
}
