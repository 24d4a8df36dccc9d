using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hierarchy helpers. Searches walk the transforms, so inactive children are found too.
/// </summary>
public static class GameObjectHelper
{
    /// <summary>
    /// Depth first: each child and its whole subtree come before the next sibling. The root itself
    /// is not compared. Returns null when nothing matches.
    /// </summary>
    public static GameObject FindChildByName(this GameObject root, string name)
    {
        if (root == null || string.IsNullOrEmpty(name))
            return null;

        Transform parent = root.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            if (child.name == name)
                return child;

            GameObject found = FindChildByName(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static T FindChildComponentByName<T>(GameObject root, string name) where T : Component
    {
        return UGuiHelper.GetComponentInChild<T>(root, name);
    }

    /// <summary>
    /// The first T on the object or below it, inactive ones included when asked.
    /// </summary>
    public static T GetComponentInChildren<T>(GameObject root, bool includeInactive) where T : Component
    {
        T[] components = root.GetComponentsInChildren<T>(includeInactive);
        return components.Length > 0 ? components[0] : null;
    }

    /// <summary>
    /// Looks on the object itself first, then up through its parents, active or not.
    /// </summary>
    public static T GetComponentFromParent<T>(this GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
                return component;
        }
        return null;
    }

    /// <summary>
    /// World bounds of the object's renderer, grown by the renderers below it when asked. Without
    /// any renderer it is an empty box at the object's position.
    /// </summary>
    public static Bounds GetAABoundingBox(this GameObject go, bool includeChildBounds = false)
    {
        Renderer[] renderers = includeChildBounds ? go.GetComponentsInChildren<Renderer>(true) : go.GetComponents<Renderer>();
        if (renderers.Length == 0)
            return new Bounds(go.transform.position, Vector3.zero);

        Vector3 min = renderers[0].bounds.min;
        Vector3 max = renderers[0].bounds.max;
        for (int i = 1; i < renderers.Length; i++)
        {
            Bounds b = renderers[i].bounds;
            min = new Vector3(Mathf.Min(min.x, b.min.x), Mathf.Min(min.y, b.min.y), Mathf.Min(min.z, b.min.z));
            max = new Vector3(Mathf.Max(max.x, b.max.x), Mathf.Max(max.y, b.max.y), Mathf.Max(max.z, b.max.z));
        }
        return new Bounds((min + max) / 2f, max - min);
    }

    public static void ApplyLayerRecursive(GameObject go, int layer)
    {
        go.layer = layer;
        Transform parent = go.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            ApplyLayerRecursive(parent.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Hides the object and its whole subtree from the hierarchy view.
    /// </summary>
    public static void SetHideFlagsRecursively(GameObject go)
    {
        go.hideFlags = HideFlags.HideInHierarchy;
        Transform parent = go.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            SetHideFlagsRecursively(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Every MonoBehaviour in the scene that implements T.
    /// </summary>
    public static List<MonoBehaviour> GetMonoBehavioursByInterface<T>() where T : class
    {
        List<MonoBehaviour> result = new List<MonoBehaviour>();
        foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (mb is T)
                result.Add(mb);
        }
        return result;
    }
}
