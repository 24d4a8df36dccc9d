// Stand-in for Unity's UnityEngine.UI.Toggle (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public Toggle.ToggleEvent onValueChanged;
        public bool isOn { get; set; }
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }
}
