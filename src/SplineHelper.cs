/*
 * Builds a Spline component from an array of positions, adding one child node for each position.
 */
using UnityEngine;

public static class SplineHelper {

    /// <summary>
    /// A null array returns null before any object is made. Without a parent, a new GameObject
    /// named after the mode is created. UpdateSpline runs once, after all nodes are added.
    /// </summary>
    public static Spline CreateSpline(Vector3[] nodes, Spline.InterpolationMode mode = default(Spline.InterpolationMode), GameObject parent = null)
    {
        if (nodes == null)
            return null;

        if(parent==null)
            parent = new GameObject(mode.ToString() + "Spline");

        var newSpline = parent.AddComponent<Spline>();
        newSpline.interpolationMode = mode;

        foreach(var node in nodes)
        {
            CreateSplineNode(newSpline, node);
        }
        newSpline.UpdateSpline();

        return newSpline;
    }

    public static void CreateSplineNode(Spline spline, Vector3 pos)
    {
        // Each node is parented to the spline's transform, so pos is taken relative to the spline
        // object.
        var newNode = spline.AddSplineNode();
        newNode.name = "node";
        newNode.transform.parent = spline.transform;
        newNode.transform.localPosition = pos;
    }
}
