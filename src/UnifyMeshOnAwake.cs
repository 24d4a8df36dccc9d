/*
 * In Start, runs GeometryUnifier.Unify on this component's own GameObject.
 */
using UnityEngine;

public class UnifyMeshOnAwake : MonoBehaviour
{	
	void Start()
	{
		GeometryUnifier.Unify(gameObject);
	}
}
