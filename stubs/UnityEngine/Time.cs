// Stand-in for Unity's UnityEngine.Time (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Time
    {
        public static float deltaTime { get; set; }
        public static int frameCount { get; set; }
        public static float realtimeSinceStartup { get; set; }
        public static float smoothDeltaTime { get; set; }
        public static float time { get; set; }
        public static float timeScale { get; set; }
    }
}
