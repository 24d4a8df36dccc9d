/*
 * Once at start, destroys every active Collider the scene search returns, after waiting delay
 * seconds if delay is positive.
 */
using UnityEngine;
using System.Collections;

public class RemoveAllColliders : MonoBehaviour
{
	public float delay = 0f;

	// Use this for initialization
	IEnumerator Start ()
	{
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		Collider[] colliders = FindObjectsOfType<Collider>();
		// Walks the array from the last index down to zero.
		for(int i = colliders.Length; --i > -1;)
		{
			Destroy(colliders[i]);
		}
	}
}
