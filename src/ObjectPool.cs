/*
 * Recycles instances of a fixed set of template GameObjects. The constructor registers each
 * distinct template by instance id, along with its bounding box, moves it to the origin, and can
 * pre-create instances that are parked straight away under a storage object. FetchByKey reuses a
 * parked instance with a matching name, or else instantiates one from the template and records its
 * initial local scale and rotation. Store deactivates an instance, re-parents it under storage and
 * restores those values. Instances are matched to templates by name only, so templates that share
 * a name are not told apart.
 */
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

public class ObjectPool
{
    private Transform instanceStorage;
    /// <summary>
    /// Keyed by template instance id.
    /// </summary>
    private Dictionary<int, GameObject> resourceGOTable = new Dictionary<int, GameObject>();
    private Dictionary<int, Bounds> resourceBounds = new Dictionary<int, Bounds>();
    /// <summary>
    /// These two are keyed by the instance ids of pooled copies, not of templates.
    /// </summary>
    private Dictionary<int, Vector3> instanceScales = new Dictionary<int, Vector3>();
    private Dictionary<int, Quaternion> instanceRotations = new Dictionary<int, Quaternion>();

    private Vector3 enlargeMeshBounds = Vector3.zero;
    /// <summary>
    /// -1 keeps the layers copied from the templates.
    /// </summary>
    int layer = -1;

    public bool isDisposed { get; private set; }

    public ObjectPool(string name, GameObject[] resourceGameObjects, int preloadItems = 0, Vector3 enlargeMeshBounds = new Vector3(), int layer = -1)
    {
        this.layer = layer;
        this.enlargeMeshBounds = enlargeMeshBounds;

        GameObject go = new GameObject("ObjectPool_" + name);
        instanceStorage = go.transform;

        if (resourceGameObjects != null)
        {
            for (int i = 0; i < resourceGameObjects.Length; i++)
            {
                GameObject rgo = resourceGameObjects[i];

                if (rgo == null)
                {
                    Jets.LogWarning("Pool error: Could not add item!");
                    continue;
                }

                int resID = rgo.GetInstanceID();
                if (resourceGOTable.ContainsKey(resID))
                    continue;

                // The template itself is moved to the origin.
                rgo.transform.position = Vector3.zero;

                resourceGOTable.Add(resID, rgo);
                resourceBounds.Add(resID, GameObjectHelper.GetAABoundingBox(rgo, includeChildBounds: true));
            }
        }

        // preload items
        if (preloadItems > 0)
        {
            // For each template, all preloadItems instances are fetched before any is stored;
            // storing each one at once would let the next fetch take the same instance back,
            // leaving only one.
            foreach (var item in resourceGOTable)
            {
                int cnt = preloadItems;
                List<GameObject> preloaded = new List<GameObject>();
                while (--cnt > -1)
                {
                    preloaded.Add(FetchByKey(item.Value.name, setActive: false));
                }
                foreach (GameObject pgo in preloaded)
                    Store(pgo);
            }
        }
    }

    public GameObject[] GetResourceObjects()
    {
        if (resourceGOTable == null)
            return null;
        return resourceGOTable.ToValueArray();
    }

    /// <summary>
    /// Destroying the storage object destroys every parked instance; instances fetched and not
    /// stored survive.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
            return;

        // remaining go's are destroyed here, so it is advised to return them to storage
        if (instanceStorage != null)
            UnityEngine.Object.Destroy(instanceStorage.gameObject);

        resourceGOTable.Clear();
        resourceBounds.Clear();

        instanceStorage = null;
        resourceGOTable = null;
        resourceBounds = null;

        isDisposed = true;
    }

    public GameObject FetchByResourceID(int sourceID, bool setActive = true)
    {
        // An unknown id logs the available templates and returns null.
        if (!resourceGOTable.ContainsKey(sourceID))
        {
            Jets.LogError("not found: " + sourceID);
            foreach (var rgo in resourceGOTable)
            {
                Jets.Log("\t\t" + rgo.Value.name + " [" + rgo.Key + "]");
            }

            return null;
        }

        return FetchByKey(resourceGOTable[sourceID].name, setActive);
    }

    public GameObject FetchByKey(string key, bool setActive = true)
    {
        GameObject go = null;
        // Linear scan of the storage children; the first one whose name matches is reused.
        foreach (Transform t in instanceStorage)
        {
            if (t.name == key)
            {
                go = t.gameObject;
                break;
            }
        }

        if (go != null)
        {
            // Detaching from storage takes the instance out of the pool; the pool does not track
            // fetched instances.
            go.transform.parent = null;
        }
        else
        {
            foreach (var rgo in resourceGOTable)
            {
                if (rgo.Value.name == key)
                {
                    go = (GameObject)GameObject.Instantiate(rgo.Value, Vector3.zero, rgo.Value.transform.rotation);
                    // Instantiate appends a clone suffix to the name, so the name is reset to key;
                    // otherwise later name matching in storage would fail.
                    go.name = key;

                    if (layer != -1)
                        GameObjectHelper.ApplyLayerRecursive(go, layer);

                    int instID = go.GetInstanceID();
                    instanceScales.Add(instID, go.transform.localScale);
                    instanceRotations.Add(instID, go.transform.localRotation);

                    WorldSpawnHelper.ApplyMeshBoundsEnlargement(go, enlargeMeshBounds);

                    break;
                }
            }
        }
        
        // With setActive false, a new instance keeps its template's active state and a reused one
        // stays inactive.
        if (setActive && go != null)
            go.SetActive(setActive);

        return go;
    }

    /// <summary>
    /// Objects the pool did not create are still parked, but their scale and rotation are not
    /// restored.
    /// </summary>
    public void Store(GameObject gameObject)
    {
        if (gameObject == null)
            return;

        gameObject.SetActive(false);

        Transform trans = gameObject.transform;
        trans.parent = instanceStorage;
        trans.position = Vector3.zero;
        // The world rotation is reset first, then overwritten by the recorded local rotation when
        // one exists.
        trans.rotation = Quaternion.identity;
        int instID = gameObject.GetInstanceID();

        if (instanceScales.ContainsKey(instID))
            trans.localScale = instanceScales[instID];
        if (instanceRotations.ContainsKey(instID))
        {
            trans.localRotation = instanceRotations[instID];
        }
    }

    internal Bounds GetBoundsByResourceID(int sourceID)
    {
        // An unknown id yields a default, zero-sized Bounds.
        if (!resourceBounds.ContainsKey(sourceID))
            return new Bounds();
        return resourceBounds[sourceID];
    }
}
