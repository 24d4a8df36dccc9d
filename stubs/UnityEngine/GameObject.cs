// Stand-in for Unity's GameObject, Component, Behaviour, MonoBehaviour and coroutines (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool template;   // a loaded prefab, or a copy being built: outside the scene
        [NonSerialized] internal bool keep;       // DontDestroyOnLoad
        private Transform transformValue;

        public GameObject(string name) : this(name, false, false) { }

        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        internal GameObject(string name, bool template, bool rect)
        {
            objName = name;
            this.template = template;
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.go = this;
            components.Add(transformValue);
            EngineHost.GameObjects.Add(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }

        // The active flags of the object and its parents, whether or not it is in the scene.
        internal bool ActiveChain { get { return activeSelfValue && (transformValue.parentValue == null || transformValue.parentValue.go.ActiveChain); } }

        public bool activeInHierarchy { get { return !template && !destroyed && ActiveChain; } }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            EngineHost.Activation(this, was);
        }

        public T AddComponent<T>() { return (T)(object)AddComponent(typeof(T)); }

        // Awake and OnEnable run at once when the object is active.
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                EngineHost.Behaviours.Add(b);
                if (activeInHierarchy)
                    EngineHost.Wake(b);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return Collect<T>(false, true, false); }
        public T GetComponentInChildren<T>() { T[] all = Collect<T>(true, false, true); return all.Length > 0 ? all[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            transform.Collect(type, found, includeInactive, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentValue)
            {
                T c = t.go.ActiveChain ? t.go.GetComponent<T>() : default(T);
                if (c != null)
                    return c;
            }
            return default(T);
        }

        private T[] Collect<T>(bool children, bool includeInactive, bool first)
        {
            var found = new List<Component>();
            if (children)
                transform.Collect(typeof(T), found, includeInactive, first);
            else
                foreach (Component c in components)
                    if (c is T && !c.destroyed)
                        found.Add(c);
            return found.ConvertAll(c => (T)(object)c).ToArray();
        }

        // A name, or a path "root/child" from a root object; active objects only.
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in EngineHost.GameObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (path.Length == 1 && go.objName == name)
                    return go;
                if (path.Length == 2 && go.transform.parentValue == null && go.objName == path[0])
                {
                    Transform t = go.transform.Find(path[1]);
                    if (t != null && t.go.activeInHierarchy)
                        return t.go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub (and null from
        /// FindGameObjectWithTag), unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.GameObjects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            for (Transform t = transform; t != null; t = t.parentValue)
                found |= t.go.Deliver(methodName, value, true);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Sends a message to every script of an active object; tells whether one had the method.
        internal bool Deliver(string methodName, object value, bool hasArg)
        {
            bool found = false;
            if (!activeInHierarchy)
                return false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                    found |= EngineHost.Send(b, methodName, value, hasArg);
            return found;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName)
        {
            if (!go.Deliver(methodName, null, false))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!go.Deliver(methodName, value, true) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                enabledValue = value;
                if (this is MonoBehaviour b)
                    EngineHost.Refresh(b);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;

        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }

        // Runs the routine to its first yield; an inactive object starts none.
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineHost.Call(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName); }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
        internal Coroutine waiter;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }
}
