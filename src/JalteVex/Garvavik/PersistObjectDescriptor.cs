using System;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// One encoded class: its type name and the names and kinds of its stored members, in the
    /// order their values are stored.
    /// </summary>
    [Serializable]
    public class PersistObjectDescriptor
    {
        public int uniqueID;
        public string representingInstanceType;
        public string[] fieldNames;
        public PersistDataType[] fieldTypes;
    }
}
