// Stand-in for Unity's UnityEngine.Animation (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying { get; set; }
        public bool playAutomatically { get; set; }
        public AnimationState this[string name] { get { return default; } }
        public void AddClip(AnimationClip clip, string newName) { }
        public void Blend(string animation, float targetWeight, float fadeLength) { }
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { }
        public AnimationState CrossFadeQueued(string animation) { return default; }
        public int GetClipCount() { return default; }
        public IEnumerator GetEnumerator() { return default; }
        public bool Play(string animation) { return default; }
        public bool Play(string animation, PlayMode mode) { return default; }
        public void Rewind() { }
        public void Rewind(string name) { }
        public void Sample() { }
        public void Stop() { }
    }
}
