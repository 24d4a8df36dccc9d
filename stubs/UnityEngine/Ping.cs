// Stand-in for Unity's UnityEngine.Ping (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Ping
    {
        public Ping(string address) { }
        public bool isDone { get; set; }
        public int time { get; set; }
    }
}
