using System;
using System.Collections.Generic;
using System.Reflection;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// Working state of one encode pass. Objects and collections are told apart by reference, so
    /// an instance met again becomes a surrogate of the first.
    /// </summary>
    public class PackageDataAnalizeInfo
    {
        public bool includeProperties;
        public int objectID;
        public int collectionID;
        public int objectDescriptorID;
        public int collectionDescriptorID;
        public Dictionary<object, int> encodedObjects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        public Dictionary<object, int> encodedCollections = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        public Dictionary<Type, PersistObjectDescriptor> packageObjectDescriptors = new Dictionary<Type, PersistObjectDescriptor>();
        public Dictionary<Type, PersistCollectionDescriptor> packageCollectionDescriptors = new Dictionary<Type, PersistCollectionDescriptor>();
        public Dictionary<PersistObjectDescriptor, MemberInfo[]> packageFieldMembers = new Dictionary<PersistObjectDescriptor, MemberInfo[]>();
        public List<IPersistCompleteNotifyable> encodedNotifyables = new List<IPersistCompleteNotifyable>();
    }
}
