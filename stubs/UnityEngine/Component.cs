// Stand-in for Unity's UnityEngine.Component (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Component : Object
    {
        public Animation animation { get; set; }
        public Camera camera { get; set; }
        public GameObject gameObject { get; set; }
        public Renderer renderer { get; set; }
        public Transform transform { get; set; }
        public T GetComponent<T>() { return default; }
        public T GetComponentInChildren<T>() { return default; }
        public T GetComponentInParent<T>() { return default; }
        public T[] GetComponentsInChildren<T>() { return default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return default; }
        public void SendMessage(string methodName) { }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
    }
}
