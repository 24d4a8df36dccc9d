namespace JalteVex.Garvavik
{
    /// <summary>
    /// How a member or collection element is encoded: as a primitive string, an object or a
    /// collection.
    /// </summary>
    public enum PersistDataType
    {
        unknown,
        prim,
        obj,
        coll
    }
}
