// Stand-in for Unity's UnityEngine.Mesh (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Mesh() { }
        public Bounds bounds { get; set; }
        public Color32[] colors32 { get; set; }
        public bool isReadable { get; set; }
        public Vector3[] normals { get; set; }
        public int subMeshCount { get; set; }
        public Vector4[] tangents { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
        public Vector2[] uv1 { get; set; }
        public Vector2[] uv2 { get; set; }
        public int vertexCount { get; set; }
        public Vector3[] vertices { get; set; }
        public void Clear() { }
        public int[] GetIndices(int submesh) { return default; }
        public MeshTopology GetTopology(int submesh) { return default; }
        public int[] GetTriangles(int submesh) { return default; }
        public void RecalculateBounds() { }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { }
        public void SetTriangles(int[] triangles, int submesh) { }
    }
}
