// Stand-in for Unity's UnityEngine.AnimationState (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class AnimationState : TrackedReference
    {
        public AnimationBlendMode blendMode { get; set; }
        public AnimationClip clip { get; set; }
        public bool enabled { get; set; }
        public float length { get; set; }
        public string name { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; }
        public float time { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
    }
}
