// Stand-in for Unity's Transform, RectTransform and RectTransformUtility (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        private protected Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private protected Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get { Drive(); return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { Drive(); return localScaleValue; } set { localScaleValue = value; } }

        // Brings what the engine keeps in place itself (a root canvas over the screen) up to date before it is read.
        internal virtual void Drive() { }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Drive();
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentValue == null ? local : parentValue.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.localToWorldMatrix.MultiplyPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.localToWorldMatrix.inverse.MultiplyPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = parentValue == null ? Vector3.one : parentValue.lossyScale, l = localScale;
                return new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
        }

        public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint(position); }

        public void Rotate(Vector3 eulerAngles) { localRotationValue = localRotationValue * Quaternion.Euler(eulerAngles); }
        public void Rotate(Vector3 axis, float angle) { localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis); }

        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        // With worldPositionStays the object keeps its place, turn and size in the world.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentValue)
                return;
            for (Transform t = parent; t != null; t = t.parentValue)
                if (t == this)
                    return;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            bool was = go.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
                position = worldPosition;
                rotation = worldRotation;
                localScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
            }
            EngineHost.Activation(go, was);
        }

        private static float Divide(float a, float b) { return b == 0f ? a : a / b; }

        public void SetAsFirstSibling() { Move(0); }
        public void SetAsLastSibling() { Move(-1); }

        private void Move(int index)
        {
            if (parentValue == null)
                return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(index < 0 ? parentValue.children.Count : index, this);
        }

        // A name, or a path "a/b" below this transform; inactive children count.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => !c.destroyed && c.go.objName == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        // Walks the children by index, as Unity does, so changes during a loop show.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        internal bool Collect(Type type, List<Component> found, bool includeInactive, bool first)
        {
            if (!includeInactive && !go.ActiveChain)
                return false;
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    found.Add(c);
                    if (first)
                        return true;
                }
            }
            foreach (Transform child in children.ToArray())
                if (child.Collect(type, found, includeInactive, first))
                    return true;
            return false;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 sizeDelta { get { Drive(); return sizeDeltaValue; } set { sizeDeltaValue = value; } }

        // An enabled root canvas covers the screen, as Unity keeps a ScreenSpaceOverlay canvas: its centre at the screen's
        // centre, the screen's size in canvas units, so world positions of the UI are screen pixels.
        internal override void Drive()
        {
            Canvas canvas = parentValue == null ? go.GetComponent<Canvas>() : null;
            if (canvas == null || !canvas.enabled)
                return;
            float s = canvas.scaleFactor;
            localPositionValue = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            localScaleValue = new Vector3(s, s, s);
            sizeDeltaValue = new Vector2(Screen.width / s, Screen.height / s);
        }

        public Vector2 anchoredPosition
        {
            // anchoredPosition is the local position's x and y in this stub, whatever the anchors
            // and the parent's pivot, whereas in Unity it is measured from the anchors' reference
            // point in the parent's rect, so the two agree only when that point is the parent's
            // pivot.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        // The size follows the anchors' share of the parent's rect (the screen at the top), plus sizeDelta.
        public Rect rect
        {
            get
            {
                Vector2 area = parentValue is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : new Vector2(Screen.width, Screen.height);
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * area.x, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * area.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }

    public class RectTransformUtility
    {
        // Without a camera (an overlay canvas) world positions are screen pixels: the point keeps its x and y at the rect's depth.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The rect's turn is not used in this stub and the answer is always true, unlike
            // Unity, which meets the ray with the rect's own plane and answers false when the ray
            // misses it.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
