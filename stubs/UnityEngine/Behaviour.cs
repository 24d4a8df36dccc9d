// Stand-in for Unity's UnityEngine.Behaviour (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled { get; set; }
    }
}
