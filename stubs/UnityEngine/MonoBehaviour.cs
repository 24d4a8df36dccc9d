// Stand-in for Unity's UnityEngine.MonoBehaviour (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) { }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { }
        public Coroutine StartCoroutine(IEnumerator routine) { return default; }
        public Coroutine StartCoroutine(string methodName) { return default; }
        public Coroutine StartCoroutine(string methodName, object value) { return default; }
        public void StopCoroutine(string methodName) { }
    }
}
