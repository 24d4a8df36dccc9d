// Stand-in for Unity's serialization (the engine is not available here): reads prefabs, scenes and ScriptableObjects in the
// plain JSON form, and deep-copies a hierarchy with its serialized fields for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Turns plain JSON into object trees and copies trees for Instantiate, in both cases making
    /// every object and component first and setting fields only afterwards, so that a reference
    /// path or a map lookup can reach any object in the tree. Reading collects each component with
    /// its field block and fills them all once the tree is built, against its root. Copying records
    /// each original in one map before copying its fields, so references inside the tree go to
    /// their copies and shared or cyclic data stays shared.
    /// </summary>
    internal static class PlainForm
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly object Skip = new object();
        private static Dictionary<string, Type> types;

        // A game, plug-in or engine type by full or short name; the game's own come first.
        internal static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (string assembly in new[] { "Assembly-CSharp", "Plugins", "UnityEngine" })
                {
                    Type[] all;
                    try { all = Assembly.Load(assembly).GetTypes(); }
                    catch (System.IO.FileNotFoundException) { continue; }
                    catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, t => t != null); }
                    foreach (Type t in all)
                    {
                        types.TryAdd(t.FullName, t);
                        types.TryAdd(t.Name, t);
                    }
                }
            }
            Type type;
            types.TryGetValue(name, out type);
            return type;
        }

        // ---- reading ----

        // {"name", "active", "tag", "layer", "components": [{"type", "fields"}], "children": [...]}, as an inactive template.
        internal static GameObject ReadPrefab(string json)
        {
            var fields = new List<KeyValuePair<object, JObject>>();
            GameObject root = Read(JObject.Parse(json), null, fields);
            Fill(root, fields);
            return root;
        }

        // A list of root objects, built outside the scene for the caller to bring in.
        internal static List<GameObject> ReadScene(string json)
        {
            var roots = new List<GameObject>();
            foreach (JToken item in JArray.Parse(json))
            {
                var fields = new List<KeyValuePair<object, JObject>>();
                GameObject root = Read((JObject)item, null, fields);
                Fill(root, fields);
                roots.Add(root);
            }
            return roots;
        }

        // {"type": "MixDataContainer", "fields": {...}}; engine-object fields name a Resources path.
        internal static ScriptableObject ReadAsset(string json)
        {
            JObject o = JObject.Parse(json);
            string name = (string)o["type"];
            Type type = FindType(name) ?? throw new Exception("Unknown ScriptableObject type " + name);
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            if (o["fields"] is JObject f)
                Set(asset, f, null);
            return asset;
        }

        private static GameObject Read(JObject o, Transform parent, List<KeyValuePair<object, JObject>> fields)
        {
            var components = o["components"] as JArray ?? new JArray();
            bool rect = false;
            foreach (JToken c in components)
                rect |= (string)c["type"] == "RectTransform" || (string)c["type"] == "UnityEngine.RectTransform";
            var go = new GameObject((string)o["name"] ?? "GameObject", true, rect);
            go.activeSelfValue = (bool?)o["active"] ?? true;
            go.tag = (string)o["tag"] ?? go.tag;
            JToken layer = o["layer"];
            if (layer != null)
                go.layer = layer.Type == JTokenType.String ? LayerMask.NameToLayer((string)layer) : (int)layer;
            if (parent != null)
            {
                go.transform.parentValue = parent;
                parent.children.Add(go.transform);
            }
            foreach (JToken c in components)
            {
                string name = (string)c["type"];
                Type type = FindType(name);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    // An unknown component type is dropped here with only a warning, whereas Unity
                    // keeps a missing-script entry in that component's place on the object.
                    Debug.LogWarning("Unknown component type '" + name + "' on '" + go.name + "'");
                    continue;
                }
                Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
                Defaults(component);
                if (c["fields"] is JObject f)
                    fields.Add(new KeyValuePair<object, JObject>(component, f));
            }
            if (o["children"] is JArray children)
                foreach (JToken child in children)
                    Read((JObject)child, go.transform, fields);
            return go;
        }

        // As after Unity's deserialization, a game script's serialized strings, lists, arrays and classes are never null.
        private static void Defaults(Component component)
        {
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(component) != null)
                        continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(component, "");
                    else if (ft.IsArray)
                        f.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsList(ft) || (PlainSerializable(ft) && ft.GetConstructor(Members, null, Type.EmptyTypes, null) != null))
                        f.SetValue(component, Activator.CreateInstance(ft, true));
                }
            }
        }

        private static void Fill(GameObject root, List<KeyValuePair<object, JObject>> fields)
        {
            foreach (KeyValuePair<object, JObject> f in fields)
                Set(f.Key, f.Value, root);
        }

        // Each key names a field (any visibility) or else a settable property of the target.
        private static void Set(object target, JObject values, GameObject root)
        {
            foreach (JProperty p in values.Properties())
            {
                FieldInfo field = null;
                for (Type t = target.GetType(); field == null && t != null; t = t.BaseType)
                    field = t.GetField(p.Name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, Convert(p.Value, field.FieldType, root));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(p.Name, Members);
                if (property != null && property.CanWrite)
                    property.SetValue(target, Convert(p.Value, property.PropertyType, root));
                else
                    Debug.LogWarning("No field '" + p.Name + "' on " + target.GetType().Name);
            }
        }

        private static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                return Resolve((string)value, type, root);
            if (type.IsArray)
            {
                var items = (JArray)value;
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(Convert(items[i], type.GetElementType(), root), i);
                return array;
            }
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in (JArray)value)
                    list.Add(Convert(item, type.GetGenericArguments()[0], root));
                return list;
            }
            if (type.IsEnum && value.Type == JTokenType.String)
                return Enum.Parse(type, (string)value, true);
            if (value is JObject o && type.IsClass && type != typeof(string) && !typeof(IDictionary).IsAssignableFrom(type))
            {
                object instance = Activator.CreateInstance(type, true);
                Set(instance, o, root);
                return instance;
            }
            return value.ToObject(type);
        }

        // A path inside the prefab ("" is its root; the component of the field's type on that object), else a Resources path.
        private static Object Resolve(string path, Type type, GameObject root)
        {
            Transform t = root == null ? null : path == "" ? root.transform : root.transform.Find(path);
            if (t != null)
                return type == typeof(GameObject) ? t.go : typeof(Component).IsAssignableFrom(type) ? t.go.GetComponent(type) : null;
            return Resources.Load(path, type);
        }

        private static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

        // A [Serializable] class of the game or the plug-ins, which Unity stores by value.
        private static bool PlainSerializable(Type type)
        {
            return type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type);
        }

        // Unity's rule for a script's fields: public or [SerializeField], not [NonSerialized], static, readonly or const.
        private static bool Serialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral;
        }

        // ---- copying, for Instantiate ----

        // Builds the copy outside the scene; map takes every original object and component to its copy.
        internal static GameObject Clone(GameObject original, Dictionary<object, object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = Make(original, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, map);
            return copy;
        }

        private static GameObject Make(GameObject original, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(original.objName, true, original.transform is RectTransform);
            go.activeSelfValue = original.activeSelfValue;
            go.tag = original.tag;
            go.layer = original.layer;
            map[original] = go;
            if (parent != null)
            {
                go.transform.parentValue = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in original.components)
            {
                if (c.destroyed)
                    continue;
                Component n = c is Transform ? go.transform : go.AddComponent(c.GetType());
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in original.transform.children)
                Make(child.go, go.transform, map, pairs);
            return go;
        }

        // Engine types copy all their state; game types copy their serialized fields. Engine objects inside the copy
        // are pointed at their copies; events, delegates and what Unity does not serialize keep the new object's values.
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    if (engine ? f.IsNotSerialized : !Serialized(f))
                        continue;
                    object value = Copy(f.GetValue(from), engine, map);
                    if (value != Skip)
                        f.SetValue(to, value);
                }
            }
        }

        // An asset (material, texture, ScriptableObject) copied by the same rules.
        internal static Object Copy(Object original, Dictionary<object, object> map)
        {
            var copy = (Object)New(original.GetType());
            copy.id = ++Object.nextId;
            map[original] = copy;
            CopyFields(original, copy, map);
            return copy;
        }

        private static object New(Type t)
        {
            return t.GetConstructor(Members, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        private static object Copy(object value, bool engine, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object done;
            if (value is Object o)
                return map.TryGetValue(o, out done) ? done : o;
            Type t = value.GetType();
            if (t.IsValueType || value is string)
                return value;
            // Unity serializes UnityEvents, so its Instantiate copies their persistent listeners;
            // here the copy keeps whatever its own newly built instance holds.
            if (value is Delegate || value is Events.UnityEventBase)
                return Skip;
            if (map.TryGetValue(value, out done))
                return done;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Item(array.GetValue(i), engine, map), i);
                return copy;
            }
            if (IsList(t) || (engine && value is IDictionary))
            {
                var copy = Activator.CreateInstance(t);
                map[value] = copy;
                if (value is IDictionary d)
                    foreach (DictionaryEntry e in d)
                        ((IDictionary)copy)[Item(e.Key, engine, map)] = Item(e.Value, engine, map);
                else
                    foreach (object item in (IList)value)
                        ((IList)copy).Add(Item(item, engine, map));
                return copy;
            }
            if (t.Assembly == typeof(object).Assembly)
                return engine ? value : Skip;
            if (engine || PlainSerializable(t))
            {
                object copy = New(t);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }

        private static object Item(object value, bool engine, Dictionary<object, object> map)
        {
            object copy = Copy(value, engine, map);
            return copy == Skip ? null : copy;
        }
    }
}
