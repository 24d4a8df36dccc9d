/*
 * Makes a copy of every MeshRenderer and MeshFilter pair under a root, with the geometry baked
 * into the space of a new "UnifiedGeometry" child, then disables the original renderers. Each copy
 * gets a new mesh but shares the source's materials, tag and layer, so the source meshes are not
 * written to. Unify proceeds only when CheckBatchability accepts the root: either the root has no
 * MeshFilter, or its scale accumulated up the hierarchy is uniform.
 */
using UnityEngine;

public static class GeometryUnifier
{
	public static bool CheckBatchability(GameObject go)
	{
		if(go.GetComponent<MeshFilter>() == null) return true; //Root obj has no mesh, proceed with batching
		
		// Exact float comparison: a scale of (2,2,2) passes, and (2,2,2.0001) fails.
		Vector3 realScale = GetRecursiveScaleUp(go.transform);
		
		if(realScale.x == realScale.y && realScale.y == realScale.z && realScale.z == realScale.x) return true;
		else return false;
	}
	
	public static Vector3 GetRecursiveScaleUp(Transform transform) //Recursively gets scale multipled upwards through it's hierarchy
	{
		// Zero is returned only for a null argument, because the recursion below is reached only
		// for a non-null parent.
		if(transform == null) return Vector3.zero;
		Vector3 scl = transform.localScale;
		// Componentwise product: local (2,1,1) under a parent of (1,3,1) gives (2,3,1).
		if(transform.parent != null) scl = Vector3.Scale(scl, GetRecursiveScaleUp(transform.parent));
		return scl;
	}
	
	public static void Unify(GameObject root)
	{
		if(root == null) return;
		
		if(CheckBatchability(root))
		{
			GameObject unifiedGO = new GameObject("UnifiedGeometry");
			Transform unitfiedGO_TF = unifiedGO.transform;
			unitfiedGO_TF.parent = root.transform;
			unitfiedGO_TF.localPosition = Vector3.zero;
			unitfiedGO_TF.localRotation = Quaternion.identity;
			
			// The container created above is in this snapshot but has no MeshRenderer, so it is
			// skipped. Objects made during the loop are not in the array, so they are never
			// processed again.
			Transform[] all = GetTransformsRecursively(root.transform); //all for deep search, not just children
			for(int i = 0, l = all.Length; i < l; i++)
			{
				Transform t = all[i];
				GameObject go = t.gameObject;
				MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
				if(meshRenderer == null) continue;

				MeshFilter meshFilter = go.GetComponent<MeshFilter>();
				if(meshFilter != null)
				{
					Mesh mesh = meshFilter.mesh != null ? meshFilter.mesh : meshFilter.sharedMesh;
					if(meshFilter == null) continue;

					// The vertices, normals and tangents are baked into the space of UnifiedGeometry.
					// MultiplyVector applies rotation and scale but not translation.
					Matrix4x4 transMtrx = unitfiedGO_TF.worldToLocalMatrix * t.localToWorldMatrix;
					
					Vector3[] vertices = mesh.vertices;
					Vector3[] normals = mesh.normals;
					Vector4[] tangents = mesh.tangents;

					int vCount = mesh.vertexCount;
					Vector3[] newVertices = new Vector3[vCount]; //Vertices are copied from original mesh here, so as to not modify original
					Vector3[] newNormals = new Vector3[normals.Length];
					Vector4[] newTangents = new Vector4[tangents.Length];
					// Counts down from vertexCount-1 to 0. Normals and tangents are written only
					// when the source has them, and otherwise stay empty arrays.
					while(vCount-- > 0)
					{
						newVertices[vCount] = transMtrx.MultiplyPoint(vertices[vCount]);
						if(normals.Length > 0) newNormals[vCount] = transMtrx.MultiplyVector(normals[vCount]);
						if(tangents.Length > 0)
						{
							Vector4 tan = transMtrx.MultiplyVector(tangents[vCount]);
							// The w component holds the tangent's handedness sign, so it is
							// carried over rather than transformed.
							tan.w = tangents[vCount].w;
							newTangents[vCount] = tan;
						}
					}

					Mesh newMesh = new Mesh();
					newMesh.Clear();
					newMesh.vertices = newVertices;
					newMesh.normals = newNormals;
					newMesh.tangents = newTangents;
					newMesh.uv = Copy(mesh.uv);
					newMesh.uv1 = Copy(mesh.uv1);
					newMesh.uv2 = Copy(mesh.uv2);
					newMesh.colors32 = Copy(mesh.colors32);
					newMesh.triangles = Copy(mesh.triangles);

					// Triangles and topology are copied for each submesh so that submesh i still
					// lines up with the copied sharedMaterials entry i.
					if(mesh.subMeshCount > 0)
					{
						newMesh.subMeshCount = mesh.subMeshCount;
						for(int s = 0; s < mesh.subMeshCount; s++)
						{
							newMesh.SetTriangles(mesh.GetTriangles(s), s);
							newMesh.SetIndices(mesh.GetIndices(s), mesh.GetTopology(s), s);
						}
					}



					GameObject newObject = new GameObject("[Unified]" + go.name);
					Transform newTrans = newObject.transform;
					newTrans.parent = unitfiedGO_TF;
					// Identity placement under the container, because the vertices already carry
					// the full transform.
					newTrans.localPosition = Vector3.zero;
					newTrans.localRotation = Quaternion.identity;
					newObject.tag = go.tag;
					newObject.layer = go.layer;

					MeshRenderer newRend = newObject.AddComponent<MeshRenderer>();
					if(meshRenderer.sharedMaterial != null) newRend.sharedMaterial = meshRenderer.sharedMaterial;
					if(meshRenderer.sharedMaterials != null) newRend.sharedMaterials = Copy(meshRenderer.sharedMaterials);
					
					MeshFilter newMeshFilter = newObject.AddComponent<MeshFilter>();
					newMeshFilter.mesh = newMesh;
					
					// The original renderer is only disabled, so the source objects stay in place
					// and can be re-enabled.
					meshRenderer.enabled = false;
				}
			}
		}
		else Jets.LogWarning("Unify Error: Root-scale should be uniform! Skipping " + root.name, root);
	}

	/// <summary>
	/// Shallow copy. A null input gives null, and the elements themselves are not cloned.
	/// </summary>
	static T[] Copy<T>(T[] input)
	{
		if(input == null) return null;
		T[] dest = new T[input.Length];
		System.Array.Copy(input, dest, input.Length);
		return dest;
	}

	private static Transform[] GetTransformsRecursively(Transform parent)
	{
		System.Collections.Generic.List<Transform> storeTo = new System.Collections.Generic.List<Transform>();
		GetTransformsRecursively(parent, ref storeTo);
		return storeTo.ToArray();
	}

	/// <summary>
	/// Depth-first preorder: each parent is added before its children.
	/// </summary>
	private static void GetTransformsRecursively(Transform parent, ref System.Collections.Generic.List<Transform> storeTo)
	{
		if(parent == null) return;
		storeTo.Add(parent);
		if(parent.childCount > 0) foreach(Transform child in parent) GetTransformsRecursively(child, ref storeTo);
	}
}
