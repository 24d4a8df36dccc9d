/*
 * Component that only holds a reference to a GeomtryLODGroup.
 */
using UnityEngine;

public class TheBakeryLOD : MonoBehaviour {
	public GeomtryLODGroup lod;
}
