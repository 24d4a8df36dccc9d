/*
 * Gathers the level's spawnable resources from the scene into arrays once and answers queries over
 * them. Initialize runs CollectAllData, which reads chunk collections marked by
 * ResourceChunkCollectionInfo, props and actors under "ResourceProps" and "ResourceActors",
 * pickups under "ResourcePickups", and the children of "Resources/MiscResources". In play mode,
 * the source objects are deactivated so that they serve as templates. Query methods return null
 * until isInitialized is set. They cache results per classification in dictionaries that
 * CollectAllData clears. A query that meets a destroyed entry sets isInitialized back to false,
 * and later queries then return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDescriptor : ExtendedMonoBehaviour
{
    [HideInInspector]
    public ChunkCollection[] chunkCollections;
    [HideInInspector]
    public GameObject[] props;
    [HideInInspector]
    public GameObject[] pickups;
    [HideInInspector]
    public GameObject[] misc;
    [HideInInspector]
    public bool isInitialized = false;

    /// <summary>
    /// Overwritten by CollectAllData with Application.isPlaying, so in edit mode the source objects
    /// stay active.
    /// </summary>
    bool hideGameObjectsOnInit = true;

    Dictionary<PropClassification, GameObject[]> indexedSpecialProps = new Dictionary<PropClassification, GameObject[]>(); // cache queried props
    Dictionary<string, GameObject[]> indexedPickups = new Dictionary<string, GameObject[]>(); // cache queried pickups
    /// <summary>
    /// Needed because GameObject.Find only sees active objects, so a later collect would otherwise
    /// miss a root deactivated by an earlier one.
    /// </summary>
    Dictionary<string, GameObject> hiddenParents = new Dictionary<string, GameObject>(); // roots deactivated by a collect

    /// <summary>
    /// Lookup order: an active instance in the scene first; then, if isHidden, any loaded instance;
    /// otherwise a new GameObject is created. The result is initialized once and, when isHidden,
    /// its hierarchy is passed to SetHideFlagsRecursively. Any exception is logged and null is
    /// returned.
    /// </summary>
    public static LevelDescriptor FindOrCreate(bool isHidden = false)
    {
        try
        {
            LevelDescriptor ld = GameObject.FindObjectOfType<LevelDescriptor>();

            if (ld == null && isHidden)
            {
                // FindObjectsOfTypeAll also returns inactive objects and assets, and the first one
                // found is taken.
                LevelDescriptor[] prefLD = Resources.FindObjectsOfTypeAll<LevelDescriptor>();
                if (prefLD != null && prefLD.Length > 0)
                    ld = prefLD[0];
            }

            // Unity's overloaded bool test also treats a destroyed instance as missing.
            if (!ld)
            {
                GameObject go = new GameObject("LevelDescriptor");
                ld = go.AddComponent<LevelDescriptor>();
            }

            if (ld)
            {
                if (ld.isInitialized == false)
                    ld.Initialize();

                if (isHidden)
                    GameObjectHelper.SetHideFlagsRecursively(ld.gameObject);
            }

            return ld;
        }
        catch (System.Exception ex)
        {
            Jets.LogError(ex.Message + ex.StackTrace);
        }

        return null;
    }

    public override void Awake()
    {
        base.Awake();


        // Outside play mode, the descriptor's hierarchy is passed to SetHideFlagsRecursively.
        if (Application.isPlaying == false)
            GameObjectHelper.SetHideFlagsRecursively(gameObject);
    }

    protected void Initialize()
    {
        // The guard limits this path to one collect per instance; CollectAllData can still be
        // called directly to collect again.
        if (isInitialized)
            return;

        CollectAllData();

        isInitialized = true;
    }

    public void CollectAllData()
    {
        hideGameObjectsOnInit = Application.isPlaying;

        // The caches are cleared so that queries are recomputed against the freshly collected
        // arrays.
        indexedSpecialProps.Clear();
        indexedPickups.Clear();

        CollectChunkCollections();
        CollectProps();
        CollectPickups();
        CollectMiscObjects();
    }

    void CollectChunkCollections()
    {
        // FindObjectsOfType returns only active objects; only the chunk children get deactivated
        // below, so the collection roots are found again on a later collect.
        ResourceChunkCollectionInfo[] collectionTypes = GameObject.FindObjectsOfType<ResourceChunkCollectionInfo>();
        List<ChunkCollection> chunkCollectionList = new List<ChunkCollection>();
        string resStr = string.Empty;

        foreach (ResourceChunkCollectionInfo collectionType in collectionTypes)
        {
            // Undefined collections are skipped entirely, and their children are not deactivated.
            if (collectionType == null || collectionType.type == ChunkCollectionType.undefined)
                continue;

            Transform parent = collectionType.transform;
            List<GameObject> validChunks = new List<GameObject>();

            // Children without ResourceChunkInfo are logged and left out, and disabled ones are
            // left out silently; in play mode every child, kept or not, is deactivated.
            foreach (Transform child in parent)
            {
                ResourceChunkInfo rci = child.gameObject.GetComponent<ResourceChunkInfo>();

                if (rci == null)
                {
                    Jets.LogWarning("LevelDescriptor.CollectChunkCollections warning: '" + child.name + "' does not contain any 'ResourceChunkInfo' @" + parent.name, child);
                }
                else
                {
                    if (rci.isEnabled == true)
                        validChunks.Add(child.gameObject);
                }

                // disable if required
                if (hideGameObjectsOnInit)
                    child.gameObject.SetActive(false);
            }
            
            // Collections with no usable chunk are not added.
            if (validChunks.Count > 0)
            {
                ChunkCollection collection = new ChunkCollection(validChunks.ToArray(), collectionType.type, collectionType.minChunkSpawnCount, collectionType.maxChunkSpawnCount);
                collection.Init(true);

                chunkCollectionList.Add(collection);
                resStr += collectionType.type.ToString() + ": " + validChunks.Count + "\n";
            }
        }

        chunkCollections = chunkCollectionList.ToArray();
    }

    void CollectProps()
    {
        List<GameObject> allProps = new List<GameObject>();
        // Props and actors share one array; actors are told apart later by the actor fields of
        // ResourcePropInfo.
        allProps.AddRange(CollectSceneObjects<ResourcePropInfo>("ResourceProps", true));
        allProps.AddRange(CollectSceneObjects<ResourcePropInfo>("ResourceActors", true));
        
        props = allProps.ToArray();
    }

    void CollectPickups()
    {
        pickups = CollectSceneObjects<ResourcePickupInfo>("ResourcePickups", true);
    }

    GameObject[] CollectSceneObjects<T>(string parentName, bool skippChunkChildren) where T : MonoBehaviour
    {
        GameObject parentGo = GameObject.Find(parentName);
        // A root deactivated by an earlier collect is invisible to GameObject.Find, so it is taken
        // from hiddenParents instead.
        if (parentGo == null)
            hiddenParents.TryGetValue(parentName, out parentGo);
        
        if (parentGo == null)
        {
            Jets.LogWarning("CollectSceneObjects Warning: Parent name not found: " + parentName);
            return new GameObject[0];
        }

        // Inactive children are included only when the root itself is inactive; under an active
        // root, inactive children are left out.
        T[] mbChildren = parentGo.GetComponentsInChildren<T>(!parentGo.activeInHierarchy);
        List<GameObject> sceneObjects = new List<GameObject>();

        int len = mbChildren.Length;
        for (int i = 0; i < len; ++i)
        {
            T mb = mbChildren[i];
            // Objects that have a ResourceChunkCollectionInfo among their parents belong to a
            // chunk and are not collected on their own.
            if (skippChunkChildren && GameObjectHelper.GetComponentFromParent<ResourceChunkCollectionInfo>(mb.gameObject) != null)
            {
                Jets.Log("Skipp: " + mb.gameObject, mb.gameObject);
                continue;
            }

            sceneObjects.Add(mbChildren[i].gameObject);
        }

        // remove from scene
        if (hideGameObjectsOnInit)
        {
            // The whole root is deactivated and remembered so that a later collect can still reach
            // it.
            parentGo.SetActive(false);
            hiddenParents[parentName] = parentGo;
        }

        return sceneObjects.ToArray();
    }

    /// <summary>
    /// Takes every direct child of MiscResources without a component filter; if either object is
    /// not found, misc keeps its previous value, which is null on the first collect.
    /// </summary>
    void CollectMiscObjects()
    {
        GameObject resGo = GameObject.Find("Resources");
        if (resGo != null)
        {
            Transform miscResTrans = resGo.transform.Find("MiscResources");
            if (miscResTrans != null)
            {
                int cur = 0;
                misc = new GameObject[miscResTrans.childCount];
                foreach (Transform resMiscTrans in miscResTrans)
                    misc[cur++] = resMiscTrans.gameObject;

                // remove from scene
                if (hideGameObjectsOnInit)
                    miscResTrans.gameObject.SetActive(false);
            }
        }
    }

    //
    // Access data
    public GameObject[] GetAllChunkResources()
    {
        // Returns null before initialization and an empty array when there are no collections;
        // null chunk entries are logged and left out.
        if (isInitialized == false)
            return null;

        List<GameObject> geometryData = new List<GameObject>();
        if (chunkCollections != null && chunkCollections.Length > 0)
        {
            foreach (ChunkCollection cc in chunkCollections)
            {
                int len = cc.chunks.Length;
                for (int i = 0; i < len; ++i)
                {
                    GameObject go = cc.chunks[i];
                    if (go != null)
                        geometryData.Add(go);
                    else
                        Jets.LogWarning("GetAllChunkResources Error: " + cc.type.ToString() + " missing @ ");
                }
            }
        }

        return geometryData.ToArray();
    }

    public GameObject[] GetAllPropResources()
    {
        if (isInitialized == false)
            return null;

        // DEBUG:
        int len = props.Length;
        // The loop only logs; the stored array itself is returned, so changes a caller makes to it
        // also change props.
        for (int i = 0; i < len; i++)
        {
            if (props[i] == null)
                Jets.LogWarning("Prop missing @" + i);
        }

        return props;
    }

    public GameObject[] GetAllPickupResources()
    {
        if (!isInitialized)
            return null;

        // DEBUG:
        int len = pickups.Length;
        for (int i = 0; i < len; i++)
        {
            if (pickups[i] == null)
                Jets.LogWarning("Pickup missing @" + i);
        }

        return pickups;
    }

    public GameObject[] GetAllMiscResources()
    {
        if (!isInitialized)
            return null;

        // Can be null when MiscResources was not found during collection.
        return misc;
    }

    public ChunkCollection GetChunksByType(ChunkCollectionType type)
    {
        if (isInitialized == false)
            return null;

        // Returns the first collection of the given type, or null if there is none.
        foreach (ChunkCollection cc in chunkCollections)
        {
            if (cc.type == type)
                return cc;
        }

        return null;
    }

    public ChunkCollection GetChunkCollectionByRange(float value)
    {
        if (isInitialized == false || chunkCollections == null || chunkCollections.Length == 0)
            return null;

        // Which collection value maps to is decided by CollectionExtention.GetElementByRange.
        return CollectionExtention.GetElementByRange<ChunkCollection>(chunkCollections, value);
    }

    public ChunkCollection GetChunkCollectionByPreference(ChunkCollectionType[] preferedTypes, float range, ChunkCollectionType exclude)
    {
        if (isInitialized == false)
            return null;

        // The break adds each collection at most once, even when preferedTypes repeats its type;
        // the collection whose type equals exclude is never added.
        List<ChunkCollection> preferd = new List<ChunkCollection>();
        foreach (ChunkCollection cc in chunkCollections)
        {
            foreach (ChunkCollectionType preferdType in preferedTypes)
            {
                if (preferdType != exclude && cc.type == preferdType)
                {
                    preferd.Add(cc);
                    break;
                }
            }
        }

        if (preferd.Count > 0)
            return CollectionExtention.GetElementByRange<ChunkCollection>(preferd, range);

        return null;
    }

    public GameObject[] GetPropByClassifications(PropClassification[] types)
    {
        if (isInitialized == false)
            return null;

        if (types == null || types.Length == 0)
            return null;

        if (types == null || types.Length == 0)
            return null;

        List<GameObject> queryResult = new List<GameObject>();
        // Results per classification are cached in indexedSpecialProps; a type repeated in types
        // adds its matches again, so the result can hold duplicates.
        foreach (PropClassification type in types)
        {
            if (indexedSpecialProps.ContainsKey(type))
            {
                queryResult.AddRange(indexedSpecialProps[type]);
                continue;
            }

            List<GameObject> prefabList = new List<GameObject>();
            foreach (GameObject prefab in props)
            {
                if (prefab == null)
                {
                    // A destroyed prop marks the descriptor as uninitialized, but the loop
                    // continues and this query still returns its result.
                    isInitialized = false;
                    continue;
                }

                // A prop counts as an actor and is left out only when both actorType and
                // actorSpeed are set.
                ResourcePropInfo description = prefab.GetComponent<ResourcePropInfo>();
                // skipp actor
                if (description.actorType != ActorClassification.undefined && description.actorSpeed != ActorSpeed.undefined)
                    continue;

                if (description == null)
                {
                    if (type == PropClassification.undefined)
                        prefabList.Add(prefab);
                    else
                        continue;
                }
                else
                {
                    if (description.classification == type)
                        prefabList.Add(prefab);
                }
            }

            GameObject[] matchedLevels = prefabList.ToArray();
            // The cache entry stays until CollectAllData clears it, even if isInitialized has
            // since been reset.
            indexedSpecialProps.Add(type, matchedLevels);

            queryResult.AddRange(matchedLevels);
        }

        return queryResult.ToArray();
    }

    public GameObject[] GetPickupsByClassifications(PickupClassification classification, string customKey = null)
    {
        if (isInitialized == false)
            return null;

        if (classification == PickupClassification.undefined)
            return null;

        // The cache key is the classification name followed by customKey; with no customKey, every
        // pickup of the classification matches, including those that carry a custom key.
        string key = classification.ToString();
        if (string.IsNullOrEmpty(customKey) == false)
            key += customKey;

        if (indexedPickups.ContainsKey(key))
            return indexedPickups[key];

        List<GameObject> prefabList = new List<GameObject>();
        foreach (GameObject prefab in pickups)
        {
            if (prefab == null)
            {
                isInitialized = false;
                continue;
            }

            ResourcePickupInfo description = prefab.GetComponent<ResourcePickupInfo>();
            if (description != null && description.classification == classification)
            {
                if (string.IsNullOrEmpty(customKey))
                {
                    prefabList.Add(prefab);
                }
                else if (description.customKey == customKey)
                {
                    prefabList.Add(prefab);
                    Jets.Log("found custom: " + prefab.name + ", for key: " + customKey);
                }
            }
        }

        GameObject[] matchedLevels = prefabList.ToArray();
        indexedPickups.Add(key, matchedLevels);

        return matchedLevels;
    }

    /// <summary>
    /// Not cached: every call scans props, keeping ResourcePropInfo entries whose actorType is one
    /// of actorTypes and whose speed equals speed exactly; a type repeated in actorTypes yields
    /// duplicates.
    /// </summary>
    public GameObject[] GetActorByClassAndType(ActorClassification[] actorTypes, ActorSpeed speed)
    {
        if (isInitialized == false)
            return null;

        List<GameObject> actorList = new List<GameObject>();
        foreach(ActorClassification actorType in actorTypes)
        {
            // An undefined entry makes the whole query return null, even after earlier types have
            // matched.
            if (actorType == ActorClassification.undefined)
                return null;

            foreach (GameObject prefab in props)
            {
                if (prefab == null)
                {
                    isInitialized = false;
                    continue;
                }

                ResourcePropInfo description = prefab.GetComponent<ResourcePropInfo>();
                if (description != null && description.actorType == actorType && description.actorSpeed == speed)
                    actorList.Add(prefab);
            }
        }
        return actorList.ToArray();
    }
}
