// Stand-in for Unity's UnityEngine.AudioSource (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float maxDistance { get; set; }
        public float pitch { get; set; }
        public float volume { get; set; }
        public void Play() { }
    }
}
