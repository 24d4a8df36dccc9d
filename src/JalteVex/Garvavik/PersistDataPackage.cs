using System;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// An encoded object graph: the descriptors of its types and its root object.
    /// </summary>
    [Serializable]
    public class PersistDataPackage
    {
        public PersistObjectDescriptor[] objectDescriptors;
        public PersistCollectionDescriptor[] collectionDescriptors;
        public bool includeProperties;
        public PersistObject rootElement;
    }
}
