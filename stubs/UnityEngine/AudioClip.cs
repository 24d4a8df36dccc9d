// Stand-in for Unity's UnityEngine.AudioClip (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
