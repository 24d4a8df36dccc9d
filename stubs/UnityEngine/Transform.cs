// Stand-in for Unity's UnityEngine.Transform (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Transform : Component
    {
        public int childCount { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 forward { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }
        public Matrix4x4 localToWorldMatrix { get; set; }
        public Transform parent { get; set; }
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Vector3 up { get; set; }
        public Transform Find(string name) { return default; }
        public Transform FindChild(string name) { return default; }
        public Transform GetChild(int index) { return default; }
        public IEnumerator GetEnumerator() { return default; }
        public void Rotate(Vector3 axis, float angle) { }
        public void Rotate(Vector3 eulerAngles) { }
        public void SetAsFirstSibling() { }
        public void SetAsLastSibling() { }
        public void SetParent(Transform parent) { }
        public void SetParent(Transform parent, bool worldPositionStays) { }
        public Vector3 TransformPoint(Vector3 position) { return default; }
    }
}
