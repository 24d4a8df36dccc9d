using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Stored objects are inactive children of this transform, named by their key. Stored counts come
/// only from those inactive children.
/// </summary>
[Serializable]
public class PrefabPool : MonoBehaviour
{
    #region Public Properties

    /// <summary>
    /// Resource location for the prefabs. Relative to the Resources folder.
    /// You can use Unity Editor's "Import Package" window to add new objects to Assets > Resources location.
    /// </summary>
    public string ResourceLocation = "Prefabs";
    /// <summary>
    /// Applied recursively to every object Fetch returns, whether new or reused.
    /// </summary>
    public LayerMask FetchGameObjectMask;
    /// <summary>
    /// Per-key and total caps on stored objects. Store destroys objects that would go over either
    /// cap instead of keeping them.
    /// </summary>
    public int MaxPrefabsPerKey = 3;
    public int MaxPrefabsTotal = 15;
    public bool MaterialFallbackEnabled;

    public List<FallbackMaterialRelation> fallbackRelations;

    #endregion

    #region Private Variables

    /// <summary>
    /// Prefabs loaded from Resources, stored by their lookup key.
    /// </summary>
    Dictionary<string, GameObject> objectsToInstantiate = new Dictionary<string, GameObject>();
    Dictionary<int, Vector3> fetchedObjectIdentityScale = new Dictionary<int, Vector3>(); //stores recently fetched GameObjects scale
    /// <summary>
    /// Keyed by material name with "(Instance)" and "(Clone)" removed. Every renderer whose
    /// material has that name shares one fallback instance.
    /// </summary>
    Dictionary<string, Material> fallbackConversionMaterials = new Dictionary<string, Material>(); //store already computed materials from fallback materials

    /// <summary>
    /// Own Transform component. Fetching saves us get-operation time.
    /// </summary>
    Transform myTransform;
    bool MaterialsNeedFallback = false;

    #endregion

    #region Helper Methods
    
    void Awake()
    {
        myTransform = transform;
        Jets.LogWarning("Check here for something like \" MaterialsNeedFallback = platformWatchdog.performanceIndex == PlatformPerformanceIndex.fallbackRequired\" when using PlatformWatchdog. If not, feel free to remove this warning");
    }

    /// <summary>
    /// Swaps each material whose shader name matches a relation for a copy of that relation's
    /// fallback material, carrying textures over per slotSync.
    /// </summary>
    void HandleMaterialSupport(GameObject instantiatedObject)
    {
        MeshRenderer[] meshRends = instantiatedObject.gameObject.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer mr in meshRends) {
            // Renderer.materials hands back per-renderer copies, and their names get an
            // "(Instance)" suffix, which is why the lookup key strips it.
            Material[] changedMaterials = new Material[mr.materials.Length];

            for (int i = mr.materials.Length-1; i >= 0; i--) {
                Material oldMaterial = mr.materials[i];
                Material newMaterial = null;
                var fallbackLookupKeyString = oldMaterial.name;
                fallbackLookupKeyString = fallbackLookupKeyString.Replace("(Instance)", string.Empty);
                fallbackLookupKeyString = fallbackLookupKeyString.Replace("(Clone)", string.Empty);

                if(fallbackConversionMaterials.ContainsKey(fallbackLookupKeyString)){
                    newMaterial = fallbackConversionMaterials[fallbackLookupKeyString];
                    Jets.LogWarning("fallbackConversionMaterials ID FOUND!! "+newMaterial.name);
                } else {

                    if (fallbackRelations != null) {
                        // Takes the first relation that has a fallback material and matches the
                        // shader name; null when none match.
                        FallbackMaterialRelation relation = fallbackRelations.Find(item => (item.fallbackMaterial != null && item.replaceShaderName == oldMaterial.shader.name));

                        if (relation != null) {
                            newMaterial = Instantiate(relation.fallbackMaterial) as Material;
                            Jets.Log(oldMaterial.name + ": fallbackRelation found! " + relation.fallbackMaterial.name + ", newMatID: " + newMaterial.GetInstanceID());

                            // Cached before its textures are copied, so later objects with the
                            // same material name reuse the textures taken from this first object.
                            fallbackConversionMaterials.Add(fallbackLookupKeyString, newMaterial);

                            foreach (FallbackMaterialSlotSync sync in relation.slotSync) {
                                newMaterial.SetTexture(sync.targetShaderProperty, oldMaterial.GetTexture(sync.sourceShaderProperty));
                            }

                        } else {
                            Jets.Log(oldMaterial.name + ": fallbackRelation NOT found!");
                        }
                    }
                }

                // Slots with no matching relation keep their original material.
                if (newMaterial != null) {
                    changedMaterials[i] = newMaterial;
                } else {
                    changedMaterials[i] = oldMaterial;
                }
            }

            // The whole array has to be assigned back, since editing the array the getter returned
            // does not change the renderer.
            mr.materials = changedMaterials;
        }
    }

    #endregion

    #region Pool Methods

    /// <summary>
    /// Fetches a prefab from Resources using a lookup key.
    /// </summary>
    /// <returns>The prefab. Null if key does not exist.</returns>
    /// <param name="key">Lookup key of the prefab. Each implementation of this class should set these.</param>
    public GameObject Fetch(string key, bool activate = true)
    {
        // A null or empty key returns null without logging.
        if (string.IsNullOrEmpty(key))
            return null;

        GameObject spawnedObject = null;

        // Get from child object
        for (int i = myTransform.childCount, c = 0; c < i; c++)
        {
            Transform child = myTransform.GetChild(c);
            if (child.name == key) {
                spawnedObject = child.gameObject;
                break;
            }

        }
        
        // Already available: reuse
        if (spawnedObject != null)
        {
            // Unparenting takes the object out of the stored counts.
            spawnedObject.transform.parent = null;

            if(activate)
                spawnedObject.SetActive(true);
        } else { //else: not already available, let's find the prefab and instantiate it

            // Prefabs load lazily, once per key. Example: "Prefabs" and "Bullet" give
            // "Prefabs/Bullet". A failed load is not cached, so later fetches try again.
            if(!objectsToInstantiate.ContainsKey(key)){

            	string location = ResourceLocation + "/" + key;

                UnityEngine.Object lateLoadResource = Resources.Load(location);

                if(lateLoadResource is GameObject)
                    objectsToInstantiate.Add(key, lateLoadResource as GameObject);
                else {
                    Jets.LogError("PrefabPool.Fetch ERROR: \"" + key + "\" does not exist! You are trying to fetch a GameObject which Key could not be loaded!, or isn't an GameObject! "+location);
                    return null;
                }
            } 

            GameObject prefabToSpawn = objectsToInstantiate[key];
            if (prefabToSpawn == null)
            {
                Jets.LogError("PrefabPool.Fetch ERROR: You are trying to fetch a present Key, but the prefab is Null! " + key + " (in " + ResourceLocation + ")");
                return null;
            }

            spawnedObject = Instantiate(prefabToSpawn) as GameObject;
            // A new instance is named after the prefab, not the key. It only gets the key name
            // once it is stored.
            spawnedObject.name = prefabToSpawn.name; //remove the (Clone) string
            spawnedObject.transform.position = Vector3.zero;
            spawnedObject.transform.rotation = Quaternion.identity;

            // Saves the scale a fresh instance starts with. Each Instantiate gives a new instance
            // ID, so this Add does not hit an existing key.
            fetchedObjectIdentityScale.Add(spawnedObject.GetInstanceID(), spawnedObject.transform.localScale);     //save fetched GameObject scale, so it can be reapplied when the GameObject is stored

            // Reused objects with activate false keep the inactive state they were stored with.
            if(!activate)
                spawnedObject.SetActive(false);

            if (MaterialFallbackEnabled && MaterialsNeedFallback)
                HandleMaterialSupport(spawnedObject);
        }

        // If no resettable component exists on the object or its ancestors, a
        // BasicResettablePoolComponent is added so the object can come back. On reuse it is
        // already there.
        IResettablePoolComponent[] resettableComponents = GetRessetableComponents(spawnedObject);
        if (resettableComponents == null || resettableComponents.Length == 0) {
            // Add fallback.
            resettableComponents = new IResettablePoolComponent[] { spawnedObject.AddComponent<BasicResettablePoolComponent>() };
        }
        foreach (var cmp in resettableComponents ) {
            // Bound again on every fetch, so a return always goes to this pool under the key it
            // was fetched with.
            cmp.BindToPool(this, key);
            cmp.OnFetch();
        }

        //helper method from another class to fix PhysicsRayCast detection issues
        PhysicsHelper.SetLayerRecursively(spawnedObject, FetchGameObjectMask);

        return spawnedObject;
    }

    /// <summary>
    /// Called by a poolable object when returned to pool. Store the object used by a certain key.
    /// Using "key" matching rather than internal naming of the poolable object, you will be able to change naming
    /// of the source object withoug modifying its internal store behaviour.
    /// </summary>
    /// <param name="poolComponent">The MonoBehaviour of the poolable object</param>
    /// <param name="key">The key originaly used when the object was fetched</param>
    public void Store(IResettablePoolComponent poolComponent, string key)
    {
        MonoBehaviour component = poolComponent as MonoBehaviour;

        // The total cap is checked first. With the defaults of 3 and 15, a fourth stored object of
        // one key is destroyed even when only 5 are stored in all.
        if (GetTotalStoredPrefabs() >= MaxPrefabsTotal)
        {
            if (component != null && component.gameObject != null)
            {
                Destroy(component.gameObject);
            }            
        }
        else
        {
            if (GetStoredPrefabCountByKey(key) >= MaxPrefabsPerKey)
            {
                if (component != null && component.gameObject != null)
                {
                    Destroy(component.gameObject);
                }

            }
            else
            {
                if (component != null && component.gameObject != null)
                {
                    GameObject spawnedObject = component.gameObject;

                    //self-reset automatically. Callback called manually
                    ResetIResettableGameObject(spawnedObject);
                    poolComponent.OnStore();

                    //finaly setting object to hidden
                    spawnedObject.SetActive(false);
                    // Renamed to the key so Fetch and the per-key count can find it.
                    spawnedObject.name = key;
                    Transform childTransform = spawnedObject.transform;
                    childTransform.position = Vector3.zero;
                    childTransform.rotation = Quaternion.identity;

                    //restore initial scale
                    if(fetchedObjectIdentityScale.ContainsKey(spawnedObject.GetInstanceID()))
                        childTransform.localScale = fetchedObjectIdentityScale[spawnedObject.GetInstanceID()];
                    else
                        childTransform.localScale = Vector3.one; //fallback in case the scale information is not available, might cause errors with GOs smaller/bigger than expected

                    // Parented last, once the object is reset, hidden and repositioned.
                    childTransform.parent = myTransform;
                }
            }
        }
    }

    /// <summary>
    /// Iterate monobehaviour components of stored a GameObject. If it's IResettableGameObject --> send reset message.
    /// </summary>
    /// <param name="obj">Published GameObject</param>
    void ResetIResettableGameObject(GameObject obj)
    {
        MonoBehaviour[] components = obj.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour comp in components)
        {
            if (comp is IResettableGameObject)
            {
                (comp as IResettableGameObject).ResetGameObject();
            }
        }
    }

    #region Static methods

    /// <summary>
    /// Centralized "destroy" method suggested to look for prefab pools and return prefabs to pool.
    /// </summary>
    /// <param name="component">Referenced MonoBehaviour</param>
    /// <param name="destroyIfStoreFailes">If set to <c>true</c> destroy if store failes.</param>
    public static void ReturnToPool(MonoBehaviour component, bool destroyIfStoreFailes = true)
    {
        ReturnToPool(component.gameObject, destroyIfStoreFailes);
    }

    /// <summary>
    /// Centralized "destroy" method suggested to look for prefab pools and return prefabs to pool.
    /// </summary>
    /// <param name="gameObject">Referenced game object</param>
    /// <param name="destroyIfStoreFailes">If set to <c>true</c> destroy if store failes.</param>
    public static void ReturnToPool(GameObject gameObject, bool destroyIfStoreFailes = true)
    {
        // With no resettable component, the object is destroyed. If any component reports failure,
        // it is destroyed after every component has been called.
        IResettablePoolComponent[] resettableComponents = GetRessetableComponents(gameObject);
        bool destroy = resettableComponents == null;

        if (!destroy) {
            foreach (IResettablePoolComponent item in resettableComponents) {
                if (!item.ReturnToPool()) {
                    destroy = true;
                }
            }
        }

        if (destroy) {
            // Destroy cannot be used outside play mode, so edit mode uses DestroyImmediate.
            if (!Application.isPlaying) {
                DestroyImmediate(gameObject);
            } else {
                Destroy(gameObject);
            }
        }
    }

    public static IResettablePoolComponent[] GetRessetableComponents(GameObject obj)
    {
        List<IResettablePoolComponent> list = new List<IResettablePoolComponent>();

        Transform curTrans = obj.transform;
        // Walks up the parents and stops at the first transform holding any resettable component.
        // A child is returned through its ancestor's components. Returns null if none exist up to
        // the root.
        while (list.Count == 0 && curTrans != null) {
            MonoBehaviour[] components = curTrans.gameObject.GetComponents<MonoBehaviour>();
            if (components != null &&  components.Length > 0) {
                foreach (MonoBehaviour item in components) {
                    if (item is IResettablePoolComponent) {
                        list.Add(item as IResettablePoolComponent);
                    }
                }
            }
            curTrans = curTrans.parent;
        }

        if (list.Count == 0) {
            return null;
        }

        return list.ToArray();
    }
    #endregion

    #endregion

    #region Soft limit

    public int GetStoredPrefabCountByKey(string key)
    {
        if (myTransform.childCount == 0)
        {
            return 0;
        }

        int count = 0;

        for (int i = myTransform.childCount, c = 0; c < i; c++)
        {
            Transform child = myTransform.GetChild(c);
            // Only inactive children count as stored.
            if (child.name == key && child.gameObject.activeSelf == false )
            {
                count++;
            }

        }

        return count;
    }

    public int GetTotalStoredPrefabs()
    {
        if (myTransform.childCount == 0)
        {
            return 0;
        }

        int count = 0;

        for (int i = myTransform.childCount, c = 0; c < i; c++)
        {
            Transform child = myTransform.GetChild(c);
            if (child.gameObject.activeSelf == false)
            {
                count++;
            }

        }

        return count;
    }

    public void DestroyAllStoredPrefabs()
    {
        // Walks backwards so indices stay valid; active children are left alone.
        for (int i = myTransform.childCount - 1; i > -1; i--)
        {
            Transform child = myTransform.GetChild(i);
            if (child.gameObject.activeSelf == false)
            {
                Destroy(child.gameObject);
            }
        }
    }

    #endregion
}

[Serializable]
public class FallbackMaterialRelation
{
    public Material fallbackMaterial;
    public string replaceShaderName = "UnlitReflection";

    public FallbackMaterialSlotSync[] slotSync = new FallbackMaterialSlotSync[] {
        new FallbackMaterialSlotSync("_Texture", "_MainTex")
    };
}
