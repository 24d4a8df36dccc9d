using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one live instance per type: a later duplicate removes itself in Awake.
/// </summary>
public abstract class UniqueMonoBehaviour : MonoBehaviour
{
    private static Dictionary<Type, UniqueMonoBehaviour> instances = new Dictionary<Type, UniqueMonoBehaviour>();

    public virtual void Awake()
    {
        UniqueMonoBehaviour existing;
        if (instances.TryGetValue(GetType(), out existing) && existing != null && existing != this)
        {
            Jets.LogWarning("An instance of " + GetType().Name + " already exists, destroying this one", gameObject);
            Destroy(this);
            return;
        }
        instances[GetType()] = this;
    }
}
