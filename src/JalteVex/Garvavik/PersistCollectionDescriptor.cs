using System;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// One encoded collection type: an array type name or the generic List name, and its element
    /// type.
    /// </summary>
    [Serializable]
    public class PersistCollectionDescriptor
    {
        public int uniqueID;
        public string representingCollectionType;
        public string representingElementType;
        public PersistDataType collectionElementType;
    }
}
