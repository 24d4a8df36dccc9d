// Stand-in for Unity's UnityEngine.Object, ScriptableObject and the script attributes (the engine is not available here).
using System;

namespace UnityEngine
{
    public class Object
    {
        internal static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string objName;

        // A component shares the name of its GameObject.
        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.objName : objName; }
            set { if (this is Component c && (object)c.go != null) c.go.objName = value; else objName = value; }
        }

        public int GetInstanceID() { return id; }

        [NonSerialized] public HideFlags hideFlags;

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        // A destroyed object compares equal to null while the C# reference lives on.
        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null || (object)y == null)
                return !Alive(x) && !Alive(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return Alive(exists); }

        public static void Destroy(Object obj) { EngineHost.DestroyLater(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineHost.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        // Keeps the whole root of the object through scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (Alive(go))
                go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindAll(type, false))
                return o;
            return null;
        }

        public static T FindObjectOfType<T>() { return (T)(object)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() { return EngineHost.FindAll(typeof(T), false).ConvertAll(o => (T)(object)o).ToArray(); }

        public static Object Instantiate(Object original) { return Clone(original, null, default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, default(Quaternion)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

        // A GameObject or component brings a deep copy of its whole hierarchy into the scene; other objects are copied flat.
        private static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new System.Collections.Generic.Dictionary<object, object>(System.Collections.Generic.ReferenceEqualityComparer.Instance);
            GameObject go = original as GameObject ?? (original as Component)?.go;
            if (go == null)
            {
                Object copy = PlainForm.Copy(original, map);
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            GameObject clone = PlainForm.Clone(go, map);
            clone.objName = go.objName + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation;
            }
            EngineHost.Enter(clone);
            return (Object)map[original];
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class ScriptableObject : Object
    {
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped. Unity's HeaderAttribute keeps it in its header field for the
        /// Inspector to draw.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is not stored. Unity's RequireComponent keeps it in m_Type0 and adds
        /// that component whenever the marked one is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    // Static methods of the game and the plug-ins marked with it run once when the player starts.
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
