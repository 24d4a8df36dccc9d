// Stand-in for Unity's UnityEngine.AndroidJavaObject (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void CallStatic(string methodName, params object[] args) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return default; }
        public void Dispose() { }
    }
}
