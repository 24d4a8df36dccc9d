// Stands in for SuperSplines' SplineNode (Reissgrau): a control point of a Spline, placed by its transform.
using UnityEngine;

public class SplineNode : MonoBehaviour
{
}
