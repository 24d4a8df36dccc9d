// Stand-in for Unity's UnityEngine.Resolution (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Resolution
    {
        public int height { get { return default; } set { } }
        public int width { get { return default; } set { } }
    }
}
