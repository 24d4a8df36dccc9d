using System;
using System.Xml.Serialization;
using UnityEngine;
namespace JalteVex.Garvavik
{
    /// <summary>
    /// One encoded object or collection. IDS holds "instanceID,surrogateID,descriptorID"; a
    /// surrogate points at an instance encoded earlier and carries no values of its own.
    /// </summary>
    [Serializable]
    public abstract class PersistBaseData
    {
        public string IDS;
        public string primitiveValues;
        public PersistObject[] objectReferences;
        public PersistCollection[] collections;
    }

    /// <summary>
    /// Carries no members of its own; the XmlRoot name "ob" marks a stored single object, so
    /// renaming it breaks reading existing saves.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "ob")]
    public class PersistObject : PersistBaseData
    {

    }

    /// <summary>
    /// Stored collections serialize under the root "col"; changing it leaves older files
    /// unreadable.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "col")]
    public class PersistCollection : PersistBaseData
    {

    }
}
