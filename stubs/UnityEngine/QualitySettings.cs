// Stand-in for Unity's UnityEngine.QualitySettings (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class QualitySettings : Object
    {
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
}
