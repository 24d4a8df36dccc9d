/*
 * Keeps a lowercase name index of the children of the scene object named Prefabs and hands them
 * out by name. Awake registers the controller with GameplayAccesPoint. Initialize builds the index
 * and deactivates the Prefabs parent so the indexed templates stay hidden.
 */
using UnityEngine;
using System.Collections.Generic;


public class FXController : BaseController 
{
	private Dictionary<string,GameObject> 	indexedChildren	= new Dictionary<string, GameObject>();
	
	public override void Awake()
	{
		base.Awake();
		GameplayAccesPoint.Instance.fxController = this;
	}

    void Initialize()
    {
        GameObject parent = GameObject.Find("Prefabs");
        if (parent != null)
        {            
    		IndexAllChildren(parent);
            parent.SetActive(false);
        }
        else
        {
            Jets.LogWarning("FX: No parent");
        }
    }

    void IndexAllChildren(GameObject parentObject)
    {
        Transform parentTransform = parentObject.transform;
        int childCount = parentTransform.childCount;
        // Children are walked from last to first, so when two names match after lowercasing, the
        // child with the highest index wins.
        while (--childCount > -1)
        {
            Transform child = parentTransform.GetChild(childCount);
            if (child != null && child.gameObject != null)
            {
                string key = child.name;
				key = key.ToLower();
                if (indexedChildren.ContainsKey(key))
                {
                    continue;
                }
                indexedChildren.Add(key, child.gameObject);
            }
        }
    }

    public GameObject GetPrefabsByName(string key)
    {
	  // Lookups ignore case, and an unknown name returns null.
	  key = key.ToLower();
	  if (indexedChildren.ContainsKey(key))
	  {
		return indexedChildren[key];
	  }
	  return null;
    }
}
