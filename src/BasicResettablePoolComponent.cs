/*
 * Gives a pooled GameObject a way back to its pool: BindToPool records the pool and key, OnFetch
 * and OnStore raise events, and ReturnToPool strips other scripts before handing itself to
 * PrefabPool.Store. PrefabPool.Fetch adds this component when an object has none, then calls
 * BindToPool before OnFetch.
 */
using System;
using UnityEngine;

public class BasicResettablePoolComponent : MonoBehaviour, IResettablePoolComponent {

    public bool RemoveOtherComponents = true;

    public ResettablePoolComponentEvent Fetched;
    public ResettablePoolComponentEvent Stored;
    public ResettablePoolComponentEvent ReturnedToPool;

    private PrefabPool myPool;
    private String myPoolKey;

    public void BindToPool(PrefabPool myPool, string myPoolKey) {
        this.myPool = myPool;
        this.myPoolKey = myPoolKey;
    }

    public void OnFetch() {
        if (Fetched != null) {
            Fetched.Invoke(this);
        }
    }

    public void OnStore() {
        if (Stored != null) {
            Stored.Invoke(this);
        }
    }

    public bool ReturnToPool() {
        if (RemoveOtherComponents) {
            MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour item in components) {
                // Skips every pool component, this one included, so the stored object can still be
                // found and returned later.
                if (item is IResettablePoolComponent) {
                    continue;
                }

                // Destroy cannot be used outside play mode, so DestroyImmediate is used there.
                if (!Application.isPlaying) {
                    DestroyImmediate(item);
                } else {
                    Destroy(item);
                }
            }
        }

        if (myPool != null) {
            myPool.Store(this, myPoolKey);

            if (ReturnedToPool != null) {
                ReturnedToPool.Invoke(this);
            }
        } else {
            // Reached when BindToPool was never called; returning false makes
            // PrefabPool.ReturnToPool destroy the object instead.
            Jets.LogError("ReturnToPool myPool == NULL! " + gameObject.name, gameObject);
            return false;
        }
        return true;
    }
}
