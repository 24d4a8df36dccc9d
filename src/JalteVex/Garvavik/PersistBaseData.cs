using System;
using System.Xml.Serialization;
using UnityEngine;
namespace JalteVex.Garvavik
{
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
