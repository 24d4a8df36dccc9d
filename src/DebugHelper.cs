using System;
using System.Linq;

using UnityEngine;

/// <summary>
/// Utilities to display in-game gizmos.
/// </summary>
public static partial class DebugHelper
{
    private static Material vertexMaterialOpaque = null;
    private static Material vertexMaterialTransp;
    private static Material vertexMaterialOutline;

    private static DateTime identityTime;
    private static bool identitySet;

    /// <summary>
    /// Only the first call records the start time. Later calls leave it unchanged, so GetTime
    /// always measures from that first call.
    /// </summary>
    private static void InitIdentityTime()
    {
        if (!identitySet)
            identityTime = DateTime.Now;
        identitySet = true;
    }

    /// <summary>
    /// Returns milliseconds elapsed since the shared start time set by InitIdentityTime.
    /// </summary>
    private static double GetTime()
    {
        InitIdentityTime();
        return (DateTime.Now - identityTime).TotalMilliseconds;
    }

    private static Material GetOpaqueVertexMaterial()
    {
        // Each material is created on first request and cached in a static field. Unity's null
        // check also treats a destroyed material as missing, so it gets recreated.
        if (vertexMaterialOpaque != null)
        {
            return vertexMaterialOpaque;
        }

        vertexMaterialOpaque = new Material(Shader.Find("DebugHelper/VertexColorOpaque"));

        return vertexMaterialOpaque;
    }

    private static Material GetTranspVertexMaterial()
    {
        if (vertexMaterialTransp)
        {
            return vertexMaterialTransp;
        }

        vertexMaterialTransp = new Material(Shader.Find("DebugHelper/VertexColorTransp"));

        return vertexMaterialTransp;
    }

    private static Material GetOutlineVertexMaterial()
    {
        if (vertexMaterialOutline)
        {
            return vertexMaterialOutline;
        }

        vertexMaterialOutline = new Material(Shader.Find("DebugHelper/VertexColorOutline"));

        return vertexMaterialOutline;
    }

    /* PRIMITIVE SHAPES */

    /// <summary>
    /// Draws a plane.
    /// </summary>
    public static void DrawPlane(Vector3 position, Quaternion rotation, Vector3 size, Color color,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Plane, position, rotation, size, color, false, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Draws a cube.
    /// </summary>
    public static void DrawCube(Vector3 position, Quaternion rotation, Vector3 size, Color color,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Cube, position, rotation, size, color, false, selection, maxSelectionSize, false);
    }

    /// <summary>
    /// Draws a cylinder.
    /// </summary>
    /// <param name="position">Center of the cylinder.</param>
    /// <param name="rotation">Orientation of the cylinder.</param>
    /// <param name="size">Dimensions (x and z represente diameter, y represents height).</param>
    /// <param name="color">The color of the mesh. Supports transparency.</param>
    /// <param name="selection">GameObject to select when hovering or clicking on this primitive.</param>
    /// <param name="maxSelectionSize">Maximum size of the picking collider. Set this to 2 by default.</param>
    public static void DrawCylinder(Vector3 position, Quaternion rotation, Vector3 size, Color color,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Cylinder, position, rotation, size, color, false, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Draws a cone.
    /// </summary>
    public static void DrawCone(Vector3 position, Quaternion rotation, Vector3 size, Color color,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Cone, position, rotation, size, color, false, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Draws a hollow tube.
    /// </summary>
    public static void DrawTube(Vector3 position, Quaternion rotation, Vector3 size, Color color, bool outline = false,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Tube, position, rotation, size, color, outline, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Draws a volume describing a circle in 3D.
    /// </summary>
    public static void DrawTorus(Vector3 position, Quaternion rotation, Vector3 size, Color color, bool outline = false,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Torus, position, rotation, size, color, outline, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Draws a spherical volume.
    /// </summary>
    /// <param name="position">Center of the shape.</param>
    /// <param name="rotation">Orientation of the shape.</param>
    /// <param name="radius">Radius of the sphere.</param>
    /// <param name="color">The color of the mesh. Supports transparency.</param>
    /// <param name="outline">If true, a specific shader will be used to show an outline over the existing shading/lighting.</param>
    /// <param name="selection">GameObject to select when hovering or clicking on this primitive.</param>
    /// <param name="maxSelectionSize">Maximum size of the picking collider. Set this to 2 by default.</param>
    public static void DrawSphere(Vector3 position, Quaternion rotation, float radius, Color color, bool outline = false,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        // The sphere size is a diameter, so a radius of 0.5 becomes a scale of 1 on each axis.
        radius *= 2;
        DrawGeometry(GeometryCreator.PrimitiveType.Sphere, position, rotation, new Vector3(radius, radius, radius), color, outline, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// A non-uniformly scalable sphere.
    /// </summary>
    public static void DrawSphere(Vector3 position, Quaternion rotation, Vector3 size, Color color, bool outline = false,
    GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Sphere, position, rotation, size, color, outline, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// A cylinder with two round caps at the ends.
    /// </summary>
    public static void DrawCapsule(Vector3 position, Quaternion rotation, Vector3 size, Color color,
    bool outline = false, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Capsule, position, rotation, size, color, outline, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Draws a sphere or a box around a collider.
    /// </summary>
    public static void DrawCollider(Collider collider, Color color, GameObject selection = null)
    {
        if (collider == null)
            return;

        // Only sphere and box colliders are drawn; any other collider type draws nothing.
        if (collider is SphereCollider)
        {
            var bounds = GetSphereColliderBounds((SphereCollider)collider);
            DrawSphere(bounds.center, Quaternion.identity, bounds.size, color, false, selection, 2f);
        }
        else if (collider is BoxCollider)
        {
            Bounds bounds;
            Quaternion rotation;
            GetBoxColliderBounds((BoxCollider)collider, out bounds, out rotation);
            DrawCube(bounds.center, rotation, bounds.size, color, selection);
        }
    }

    /// <summary>
    /// Displays an exclamation point in the world.
    /// </summary>
    public static void DrawExclamation(Vector3 position, Color color, float size = 1f, GameObject selection = null)
    {
        InitIdentityTime();

        // Draw a sphere to make the position obvious.
        DrawSphere(position, Quaternion.identity, size / 5f, color, false, selection, 2f);

        // Draw a cube in rotation to trace the exclamation point.
        DrawCube(position + new Vector3(0f, size * 0.75f, 0f), Quaternion.Euler(0, (float)GetTime() * 90f, 0f),
                 new Vector3(size / 4f, size, size / 4f), color);
    }

    /// <summary>
    /// Draws a representation of a forward vector. 
    /// </summary>
    public static void DrawArrow(Vector3 from, Vector3 to, float thickness, Color color, GameObject selection = null)
    {
        Vector3 dif = to - from;
        // When from equals to, dif is zero, so the length is 0 and LookRotation has no direction
        // to face.
        DrawArrow(from, Quaternion.LookRotation(dif, Vector3.up), dif.magnitude, thickness, color, selection);
    }

    /// <summary>
    /// Draws an arrow using cylinder and cone primitives.
    /// </summary>
    public static void DrawArrow(Vector3 position, Quaternion orientation, float length, float thickness, Color color, GameObject selection = null)
    {
        orientation *= Quaternion.Euler(90f, 0f, 0f); // cylinders are defined with a Y-forward.

        Vector3 headSize = new Vector3(thickness, thickness * 1.5f, thickness);
        // The shaft is shortened by the head height so that shaft plus head equals length. For
        // example, length 2 and thickness 0.4 give a 0.6 head and a 1.4 shaft. A length below 1.5
        // times thickness gives a negative shaft height.
        Vector3 tipSize = new Vector3(thickness / 4f, length - headSize.y, thickness / 4f);
        DrawCylinder(position + orientation * new Vector3(0, 0, 0), orientation, tipSize, color, selection, 2f);
        // The cone is placed at the shaft's height along the rotated Y axis. It gets no selection,
        // so only the shaft carries the selection object.
        DrawCone(position + orientation * new Vector3(0, tipSize.y, 0f), orientation, headSize, color, null, 2f);
    }

    /// <summary>
    /// Draws a colored mesh geometry in the scene.
    /// </summary>
    private static void DrawGeometry(GeometryCreator.PrimitiveType type, Vector3 position, Quaternion rotation, Vector3 size,
    Color color, bool outline, GameObject selection, float maxSelectionSize, bool selectionHandleUp)
    {
        // The pass must be set before DrawMeshNow, because DrawMeshNow renders with whatever pass
        // is active.
        SetMaterialPass0(color, outline);

        Graphics.DrawMeshNow(GeometryCreator.GetColoredMesh(type, color), Matrix4x4.TRS(position, rotation, size));

        if (selection != null)
        {
            // Shapes drawn with selectionHandleUp true get an extra 90 degree turn about X; the
            // cube passes false and keeps its rotation.
            if (selectionHandleUp)
                rotation *= Quaternion.Euler(90f, 0f, 0f);

            MakeSelectable(position, rotation, size, selection, maxSelectionSize);
        }
    }

    private static void SetMaterialPass0(Color color, bool outline)
    {
        // Outline takes priority over transparency. Only an alpha of exactly 1 uses the opaque
        // material; any other alpha uses the transparent one.
        if (outline) GetOutlineVertexMaterial().SetPass(0);
        else if (color.a == 1f) GetOpaqueVertexMaterial().SetPass(0);
        else GetTranspVertexMaterial().SetPass(0);
    }

    private static void MakeSelectable(Vector3 position, Quaternion rotation, Vector3 size, GameObject selection, float maxSelectionSize)
    {

    }

    /// <summary>
    /// Breaks down a collider in Bounds and Quaternion.
    /// </summary>
    public static void GetColliderBounds(Collider collider, out Bounds bounds, out Quaternion rotation)
    {
        if (collider is SphereCollider)
        {
            bounds = GetSphereColliderBounds((SphereCollider)collider);
            rotation = Quaternion.identity;
        }
        else if (collider is BoxCollider)
        {
            GetBoxColliderBounds((BoxCollider)collider, out bounds, out rotation);
        }
        else
        {
            bounds = new Bounds();
            rotation = Quaternion.identity;
        }
    }

    public static Bounds GetSphereColliderBounds(SphereCollider collider)
    {
        Matrix4x4 local = collider.transform.localToWorldMatrix;
        Matrix4x4 radiusSpace = Matrix4x4.TRS(collider.center, Quaternion.identity, Vector3.one);
        // Offsetting by collider.center before applying the transform makes GetPosition return the
        // sphere's world center, not the transform's origin.
        Matrix4x4 trs = local * radiusSpace;

        Vector3 scale = trs.GetScale();
        Vector3 position = trs.GetPosition();

        // On Mathf.Max: Uniform scaling.
        float radius = Mathf.Max(scale.x, scale.y, scale.z) * collider.radius;

        return new Bounds(position, new Vector3(radius * 2f, radius * 2f, radius * 2f));
    }

    /* BOUNDS HELPERS */

    /// <summary>
    /// Draws a box with debug lines.
    /// </summary>
    public static void DrawBounds(Bounds bounds, Color color, float duration = 0, bool depthTest = true)
    {
        // Each line lasts for duration seconds; with the default 0 it shows for a single frame.
        Vector3[] points = GetBoundsCorners(bounds);
        Debug.DrawLine(points[0], points[1], color, duration, depthTest);
        Debug.DrawLine(points[1], points[2], color, duration, depthTest);
        Debug.DrawLine(points[2], points[3], color, duration, depthTest);
        Debug.DrawLine(points[3], points[0], color, duration, depthTest);

        Debug.DrawLine(points[4], points[5], color, duration, depthTest);
        Debug.DrawLine(points[5], points[6], color, duration, depthTest);
        Debug.DrawLine(points[6], points[7], color, duration, depthTest);
        Debug.DrawLine(points[7], points[4], color, duration, depthTest);

        // Corner i and corner i+4 differ only in z, so these four lines are the edges joining the
        // two faces.
        Debug.DrawLine(points[0], points[4], color, duration, depthTest);
        Debug.DrawLine(points[1], points[5], color, duration, depthTest);
        Debug.DrawLine(points[2], points[6], color, duration, depthTest);
        Debug.DrawLine(points[3], points[7], color, duration, depthTest);
    }

    /// <summary>
    /// Gets the 8 corners of a bounds.
    /// </summary>
    public static Vector3[] GetBoundsCorners(Bounds bounds)
    {
        Vector3 center = bounds.center;
        Vector3 extents = bounds.extents;

        Vector3[] points = new Vector3[8];

        // Corners are built by flipping one extents sign at a time, so 0-3 go (+,+,+), (-,+,+),
        // (-,-,+), (+,-,+) around the +z face and 4-7 go (+,+,-), (-,+,-), (-,-,-), (+,-,-) around
        // the -z face. DrawBounds depends on this order.
        points[0] = center + extents;
        extents.x = -extents.x;
        points[1] = center + extents;
        extents.y = -extents.y;
        points[2] = center + extents;
        extents.x = -extents.x;
        points[3] = center + extents;
        extents.y = -extents.y;
        extents.z = -extents.z;
        points[4] = center + extents;
        extents.x = -extents.x;
        points[5] = center + extents;
        extents.y = -extents.y;
        points[6] = center + extents;
        extents.x = -extents.x;
        points[7] = center + extents;
        extents.y = -extents.y;

        return points;
    }

    public static void DrawRectTransformCorners(RectTransform rect, Color color, float duration)
    {
        if (rect == null)
            return;

        Vector3[] corners = new Vector3[4];
        // GetWorldCorners fills exactly four corners in order around the rectangle, so the last
        // line closes the loop back to corner 0.
        rect.GetWorldCorners(corners);

        Debug.DrawLine(corners[0], corners[1], color, duration);
        Debug.DrawLine(corners[1], corners[2], color, duration);
        Debug.DrawLine(corners[2], corners[3], color, duration);
        Debug.DrawLine(corners[3], corners[0], color, duration);
    }

}
