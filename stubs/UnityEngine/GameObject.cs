// Stand-in for Unity's UnityEngine.GameObject (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class GameObject : Object
    {
        public GameObject(string name) { }
        public GameObject(string name, params Type[] components) { }
        public bool activeInHierarchy { get; set; }
        public bool activeSelf { get; set; }
        public Camera camera { get; set; }
        public Collider collider { get; set; }
        public GameObject gameObject { get; set; }
        public int layer { get; set; }
        public Renderer renderer { get; set; }
        public Rigidbody rigidbody { get; set; }
        public string tag { get; set; }
        public Transform transform { get; set; }
        public Component AddComponent(Type componentType) { return default; }
        public T AddComponent<T>() { return default; }
        public static GameObject Find(string name) { return default; }
        public static GameObject FindGameObjectWithTag(string tag) { return default; }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return default; }
        public Component GetComponent(Type type) { return default; }
        public T GetComponent<T>() { return default; }
        public T GetComponentInChildren<T>() { return default; }
        public T GetComponentInParent<T>() { return default; }
        public T[] GetComponents<T>() { return default; }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return default; }
        public T[] GetComponentsInChildren<T>() { return default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return default; }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { }
        public void SetActive(bool value) { }
    }
}
