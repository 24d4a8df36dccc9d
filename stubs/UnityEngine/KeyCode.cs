// Stand-in for Unity's UnityEngine.KeyCode (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum KeyCode { Alpha0, Alpha7, Alpha8, Alpha9, B, E, Escape, J, LeftAlt, LeftControl, Pause, Q, R, Space, W }
}
