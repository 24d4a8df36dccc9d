using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// Settings and type tables of the persistence system. A slim type stands in for an engine
    /// value type while it is encoded, and all of its fields are stored without [Savable].
    /// </summary>
    public static class PersistEnvironment
    {
        // DeclaredOnly: the inheritance-chain lookups visit each class of the chain themselves.
        public static BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        public static BindingFlags propertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Type genericListType = typeof(List<>);
        public static string genericListTypeName = genericListType.FullName;

        public static Type iPersistCompleteNotifyable = typeof(IPersistCompleteNotifyable);
        public static Type iPersistDecodeNotifyable = typeof(IPersistDecodeNotifyable);
        public static Type iPersistEncodeNotifyable = typeof(IPersistEncodeNotifyable);
        public static Type savableAttribute = typeof(Savable);

        // PersistenceHelper keeps a null value apart from every string, so null itself marks a
        // missing primitive. Missing objects and collections are empty entries (instance ID -1).
        public static string nullPrimitive = null;
        public static PersistObject nullObject = new PersistObject() { IDS = "-1,-1,-1," };
        public static PersistCollection nullCollection = new PersistCollection() { IDS = "-1,-1,-1," };

        public static Dictionary<Type, Type> normal_to_slim = new Dictionary<Type, Type>()
        {
            { typeof(Vector3), typeof(slimVector3) }
        };

        public static Type NormalTypeToSlimType(Type type)
        {
            Type slim;
            return type != null && normal_to_slim.TryGetValue(type, out slim) ? slim : type;
        }

        public static Type SlimTypeToNormalType(Type type)
        {
            foreach (KeyValuePair<Type, Type> kvp in normal_to_slim)
            {
                if (kvp.Value == type)
                    return kvp.Key;
            }
            return type;
        }

        public static void ConvertFromTable(ref object data)
        {
            if (data is Vector3)
                data = new slimVector3((Vector3)data);
        }

        public static void RevertFromTable(ref object data)
        {
            if (data is slimVector3)
                data = ((slimVector3)data).ToVector3();
        }
    }
}
