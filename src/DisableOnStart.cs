/*
 * Deactivates its GameObject at Start, first waiting delay seconds when delay is positive.
 */
using UnityEngine;
using System.Collections;

public class DisableOnStart : MonoBehaviour
{
    public float delay;

    private IEnumerator Start()
    {
        if(delay>0)
        {
            yield return new WaitForSeconds(delay);
        }
        gameObject.SetActive(false);
    }
}
