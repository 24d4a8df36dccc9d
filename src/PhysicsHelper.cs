/*
 * Converts between layer names, layer indexes and LayerMask bit masks, and applies one layer to a
 * whole object hierarchy. Bit n of a mask stands for layer n, so index 3 becomes mask 8 and mask 8
 * becomes index 3 again. The recursive setters reduce a mask to its lowest set layer before
 * applying it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PhysicsHelper {

	public static LayerMask CombineLayerMask(LayerMask[] masks)
	{
        int mask = 0;

        int i = masks.Length;
        while(--i > -1)
        {
            // LayerMask converts implicitly to int, so the masks are combined with a bitwise OR.
            mask |= masks[i];
        }
        return mask;
	}
	
	public static LayerMask NameToLayerMask(params string[] LayerNames)
	{
		if (LayerNames == null || LayerNames.Length == 0) {
			return new LayerMask();
		} else {
			int l = LayerNames.Length;
			int[] mask = new int[l];
			
			while(--l > -1)
			{
				// NameToLayer returns -1 for an unknown name, and IndexesToLayerMask skips
				// negative indexes, so unknown names add no bit.
				mask[l] = LayerMask.NameToLayer(LayerNames[l]);
			}
			return IndexesToLayerMask(mask);
		}
	}
	
	public static LayerMask IndexesToLayerMask(int[] LayerIndexes)
	{
		int layerMask = 0;
		if (LayerIndexes != null && LayerIndexes.Length > 0)
		{
			int i = LayerIndexes.Length;
			while(--i > -1)
			{
				if (LayerIndexes[i] >= 0)
				{
					int layer = 1;
					layer = layer << LayerIndexes[i];
					layerMask |= layer;
				}
			}
		}
		LayerMask mask = layerMask;
		return mask;
	}
	
	public static int LayerMaskToIndex(LayerMask mask)
	{
        int[] ints = LayerMaskToIndexes(mask);
        if (ints.Length > 0)
            return ints[0];
        return -1;
	}

    public static int[] LayerMasksToIndexes(LayerMask[] masks)
    {
        List<int> indexes = new List<int>();

        foreach (LayerMask lm in masks)
        {
            indexes.AddRange(LayerMaskToIndexes(lm));
        }
        return indexes.ToArray();
    }

    public static int[] LayerMaskToIndexes(LayerMask mask)
	{
		int Mask = mask;
	
		// A zero mask returns a single index 0, so LayerMaskToIndex maps an empty mask to layer 0.
		if (Mask == 0)
		{
			return new int[1];
		}
		
		List<int> layerNumbers = new List<int>();
		
		// Scans all 32 bits from the lowest upward, so mask 0b1010 yields indexes 1 and 3 in that
		// order.
		for (int i = 0; i < 32; i++)
		{
			if ((1 & Mask) == 1)
			{
				layerNumbers.Add(i);
			}
			Mask = Mask >> 1;
		}
		return layerNumbers.ToArray();
	}
	
	public static LayerMask IndexToLayerMask(int index)
	{
		int layer = 1;
		layer = layer << index;
		return layer;
	}
	
	public static int NameToLayer(string layerName)
	{
		return LayerMask.NameToLayer(layerName);
	}
	
	public static string LayerToName(int layer)
	{
		return LayerMask.LayerToName(layer);
	}
	
	public static void SetLayerRecursively(Transform transform, LayerMask mask) {
		if (transform == null) {
			return;
		}
		SetLayerRecursively(transform.gameObject, LayerMaskToIndex(mask));
	}
	
	public static void SetLayerRecursively(GameObject gameObject, LayerMask mask) {
		SetLayerRecursively(gameObject, LayerMaskToIndex(mask));
	}
	
	public static void SetLayerRecursively(Transform transform, int index) {
		if (transform == null) {
			return;
		}
		
		SetLayerRecursively(transform.gameObject, index);
	}
	
	public static void SetLayerRecursively(GameObject gameObject, int index) {
		if (gameObject == null) {
			return;
		} 
		
		// A GameObject holds one layer index from 0 to 31; any other value is logged and nothing
		// changes.
		if (index < 0 || index > 31) {
		   Jets.LogError("SetLayerRecursively ERROR: multi-layer per GameObject not supported: "+index+"\n");
			return;
		}
		
		gameObject.layer = index;
        
		// Enumerating a Transform visits its direct children, and each recursive call handles that
		// child's own subtree.
		foreach (Transform child in gameObject.transform) {
			SetLayerRecursively(child, index);
		}
	}
    
}
