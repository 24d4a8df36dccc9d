using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unit-sized vertex-coloured meshes for DebugHelper, built once per shape and colour. Cylinder,
/// cone and tube stand on the origin and reach up to y = 1; the other shapes are centred on it.
/// Every shape is a profile (radius, height) turned around the Y axis.
/// </summary>
public static class GeometryCreator
{
    public enum PrimitiveType { Plane, Cube, Cylinder, Cone, Tube, Torus, Sphere, Capsule }

    private const int Segments = 16;
    private static Dictionary<(PrimitiveType, Color), Mesh> meshes = new Dictionary<(PrimitiveType, Color), Mesh>();

    public static Mesh GetColoredMesh(PrimitiveType type, Color color)
    {
        Mesh mesh;
        if (meshes.TryGetValue((type, color), out mesh) && mesh != null)
            return mesh;

        mesh = CreateMesh(type);
        Color32[] colors = new Color32[mesh.vertices.Length];
        for (int i = 0; i < colors.Length; i++)
            colors[i] = color;
        mesh.colors32 = colors;
        meshes[(type, color)] = mesh;
        return mesh;
    }

    private static Mesh CreateMesh(PrimitiveType type)
    {
        // A square turned in four steps is a box; the first corner sits at 45 degrees.
        float corner = Mathf.Sqrt(0.5f);
        switch (type)
        {
            case PrimitiveType.Plane:
                return Lathe(new Vector2[] { new Vector2(0f, 0f), new Vector2(corner, 0f) }, 4, 45f);
            case PrimitiveType.Cube:
                return Lathe(new Vector2[] { new Vector2(0f, -0.5f), new Vector2(corner, -0.5f), new Vector2(corner, 0.5f), new Vector2(0f, 0.5f) }, 4, 45f);
            case PrimitiveType.Cylinder:
                return Lathe(new Vector2[] { new Vector2(0f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 1f), new Vector2(0f, 1f) }, Segments, 0f);
            case PrimitiveType.Cone:
                return Lathe(new Vector2[] { new Vector2(0f, 0f), new Vector2(0.5f, 0f), new Vector2(0f, 1f) }, Segments, 0f);
            case PrimitiveType.Tube:
                return Lathe(new Vector2[] { new Vector2(0.5f, 0f), new Vector2(0.5f, 1f), new Vector2(0.4f, 1f), new Vector2(0.4f, 0f), new Vector2(0.5f, 0f) }, Segments, 0f);
            case PrimitiveType.Torus:
                return Lathe(Arc(new Vector2(0.375f, 0f), 0.125f, 0f, 360f), Segments, 0f);
            case PrimitiveType.Sphere:
                return Lathe(Arc(Vector2.zero, 0.5f, -90f, 90f), Segments, 0f);
            default:
                // As Unity's capsule: 1 wide and 2 high.
                List<Vector2> capsule = new List<Vector2>(Arc(new Vector2(0f, -0.5f), 0.5f, -90f, 0f));
                capsule.AddRange(Arc(new Vector2(0f, 0.5f), 0.5f, 0f, 90f));
                return Lathe(capsule.ToArray(), Segments, 0f);
        }
    }

    private static Vector2[] Arc(Vector2 center, float radius, float fromDegrees, float toDegrees)
    {
        Vector2[] points = new Vector2[Segments / 2 + 1];
        for (int i = 0; i < points.Length; i++)
        {
            double angle = (fromDegrees + (toDegrees - fromDegrees) * i / (points.Length - 1)) * Math.PI / 180.0;
            points[i] = new Vector2(center.x + radius * (float)Math.Cos(angle), center.y + radius * (float)Math.Sin(angle));
        }
        return points;
    }

    /// <summary>
    /// Turns the profile around the Y axis in the given number of steps; each pair of neighbouring
    /// profile points gives one quad per step.
    /// </summary>
    private static Mesh Lathe(Vector2[] profile, int steps, float startDegrees)
    {
        Vector3[] vertices = new Vector3[profile.Length * (steps + 1)];
        for (int s = 0; s <= steps; s++)
        {
            double angle = (startDegrees + 360.0 * s / steps) * Math.PI / 180.0;
            float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            for (int p = 0; p < profile.Length; p++)
                vertices[s * profile.Length + p] = new Vector3(profile[p].x * cos, profile[p].y, profile[p].x * sin);
        }

        List<int> triangles = new List<int>();
        for (int s = 0; s < steps; s++)
        {
            for (int p = 0; p < profile.Length - 1; p++)
            {
                int a = s * profile.Length + p, b = a + profile.Length;
                triangles.AddRange(new int[] { a, b, a + 1, a + 1, b, b + 1 });
            }
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateBounds();
        return mesh;
    }
}
