/*
 * Transform extensions that list children, find children by exact or partial name, and read a
 * scale from the world matrix; each returns null when the transform or a required name is null or
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TransformExtention
{
	public static Transform[] GetChildren(this Transform transform)
	{
		if (transform == null)
		{
			return null;
		}

		int count = transform.childCount;
		Transform[] children = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			children[i] = transform.GetChild(i);
		}
		return children;
	}

	public static Transform FindChildByPartialName(this Transform transform, string partialChildName)
	{
		if (transform == null || string.IsNullOrEmpty(partialChildName))
		{
			return null;
		}

		foreach (Transform child in transform)
		{
			// Only direct children are checked, in sibling order, with a case-sensitive match, so
			// the first hit wins.
			if (child.name.Contains(partialChildName))
			{
				return child;
			}
		}
		return null;
	}

	public static Transform FindChildRecursively(this Transform transform, string childName)
	{
		if (transform == null || string.IsNullOrEmpty(childName))
		{
			return null;
		}

		// Check if current transform is searched for Child
		foreach (Transform child in transform)
		{
			if (child.name == childName)
			{
				return child;
			}
		}

		// For every child, again call function, to all of their children recursively for the child..
		foreach (Transform child in transform)
		{
			// All direct children are compared before any recursion, so a matching child wins over
			// a matching grandchild.
			Transform foundChild = FindChildRecursively(child, childName);
			if (foundChild != null)
			{
				return foundChild;
			}
		}
		
		return null;
	}
	
	public static Transform[] FindChildrenRecursively(this Transform transform, string partialChildName)
	{
		if (transform == null || string.IsNullOrEmpty(partialChildName))
		{
			return null;
		}

		List<Transform> children = new List<Transform>();
		
		partialChildName = partialChildName.ToLower();

		// GetComponentsInChildren includes the transform itself and, by default, only active
		// objects, so the root can be returned when its own name matches.
		Transform[] grandKids = transform.GetComponentsInChildren<Transform>();

		foreach (Transform grandChild in grandKids)
		{
			if (grandChild.name.ToLower().Contains(partialChildName))
			{
				children.Add(grandChild);
			}
		}

		return children.ToArray();
	}

    public static Vector3 GetWorldScale(this Transform transform)
    {
        Matrix4x4 mx = transform.localToWorldMatrix;
        // Reads the diagonal of the world matrix; with no rotation and a world scale of (2, 3, 4)
        // it returns (2, 3, 4).
        Vector3 X = new Vector3(mx.m00, mx.m11, mx.m22);

        return X;
    }
}
