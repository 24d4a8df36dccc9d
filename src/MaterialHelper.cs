/*
 * Works on the renderers and meshes under a transform hierarchy: it swaps, backs up and restores
 * material arrays, recolours materials, and generates planar, cylindrical or spherical UV sets.
 * Renderers are gathered through GetAllRenderers, which by default returns only MeshRenderers,
 * including those on inactive children. Each UV mapper computes raw coordinates per vertex and
 * passes them to NormalizeUVMap. That method rescales them to fill the requested rectangle before
 * they are written to uv or uv2.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MaterialHelper
{
	#region ChangeMaterials
	/// <summary>
	/// Replaces each renderer's material slots position by position. Slot i gets
	/// replaceMaterials[i] while both arrays have that slot, extra slots keep their current
	/// material, and extra replacements are ignored. For example, a renderer with 3 slots and 2
	/// replacements ends with both replacements followed by its own third material.
	/// </summary>
	internal static void ChangeMaterials(Transform transform,Material[] replaceMaterials) {
		Renderer[] trs = GetAllRenderers(transform);
		foreach (Renderer tr in trs) {
			Material[] m = new Material[tr.materials.Length];
			
			int l = Mathf.Min(tr.materials.Length, replaceMaterials.Length);
			for (int i = 0; i < l; ++i) {
				m[i] = replaceMaterials[i];
			}
			
			if (tr.materials.Length> replaceMaterials.Length) {
				for (int i = l; i < tr.materials.Length; ++i) {
					m[i] = tr.materials[i];
				}
			}
			// The array is assigned as a whole because Renderer.materials hands out a copy of its
			// array, so element edits alone would not reach the renderer.
			tr.materials = m;
		}
	}
	#endregion ChangeMaterials

    #region ChangeMaterials
    /// <summary>
    /// Change materials for target.
    /// </summary>
    /// <param name="target">Transform target.</param>
    /// <param name="material">The Material to assign.</param>
    /// <param name="getShaderTextureABAB">(Shader A,Texture B,Shader A,Texture B) Search for Shader with the name A, copy texture B, assign to Material using texture, repeat</param>
	public static Material[] ChangeMaterials(	Transform target,
	                                           	Material material,
	                                           	string[] getShaderTextureABAB,
	                                           	string setTextureProperty,
	                                           	bool makeMaterialCopy = true,
	                                         	string[] excludeShaderNames = null) {
        // The shader/texture list is read in pairs, so a null or odd-length list aborts with null
        // before any renderer changes.
        if (getShaderTextureABAB == null || getShaderTextureABAB.Length%2 != 0) {
            Jets.Log("getShaderTextureABAB is NULL or getShaderTextureABAB.Length isn't an even number");
            return null;
        }
		if (setTextureProperty == null || setTextureProperty == string.Empty) {
			Jets.Log("setTextureProperty not set!");
			return null;
		}
        List<Material> materials = new List<Material>();
		Renderer[] trs = GetAllRenderers(target);
		foreach (Renderer tr in trs) {
			Material[] m = new Material[tr.materials.Length];

			int l = tr.materials.Length;
			// Walks slots from last to first. A slot keeps its original material when that
			// material's shader name is in excludeShaderNames. Otherwise it gets the given
			// material, copied fresh per slot when makeMaterialCopy is set.
			while (--l > -1) {
				Material rm = tr.materials[l];
				// Array.BinarySearch finds names reliably only if excludeShaderNames is sorted
				// with the default string comparison.
				if(excludeShaderNames != null
				   && System.Array.BinarySearch(excludeShaderNames, rm.shader.name) > -1)
				{
					// continue to next
					m[l] = rm;
					continue;
				}

				Material mat = makeMaterialCopy ? (Material)Object.Instantiate(material) : material;
				
				Texture texture = null;
				// Pairs are checked in order, and the first pair whose shader name matches names
				// the texture property to read. For example, with {"A","_MainTex","B","_Detail"},
				// a slot using shader B copies its _Detail texture.
				for (int i = 0; i < getShaderTextureABAB.Length; i+=2) {
					if (rm.shader.name == getShaderTextureABAB[i]) {
						texture = rm.GetTexture(getShaderTextureABAB[i+1]);
						break;
					}
				}

				// With no matching pair, or a null texture, the new material keeps whatever it
				// already had under setTextureProperty.
				if (texture != null) {
                    mat.SetTexture(setTextureProperty, texture);
				}
				
				m[l] = mat;
			}
			tr.materials = m;
            // The returned array lists every renderer's new slots in renderer order, excluded
            // originals included.
            materials.AddRange(m);
		}

        return materials.ToArray();
	}
	#endregion ChangeMaterials
	
	
	/// <summary>
	/// Records each MeshRenderer under target against the material array it holds now, for
	/// RestoreMaterials to reassign later.
	/// </summary>
	public static Dictionary<Renderer, Material[]> MakeMaterialBackups(Transform target) {
		Renderer[] trs = GetAllRenderers(target);
		var materialLinkage = new Dictionary<Renderer, Material[]>(trs.Length);
		foreach (Renderer tr in trs) {
			materialLinkage.Add(tr, tr.materials);
		}
		return materialLinkage;
	}

   
	/// <summary>
	/// Reassigns each recorded array and skips renderers destroyed since the backup, because Unity
	/// compares destroyed objects as equal to null.
	/// </summary>
	public static void RestoreMaterials(MaterialBackup backup) {
		foreach (KeyValuePair<Renderer, Material[]> entry in backup.materialLinkage) {
			if (entry.Key != null) {
				entry.Key.materials = entry.Value;
			}
		}
	}
	
	/// <summary>
	/// Each flag appends one more renderer type after the MeshRenderers. The true argument makes
	/// GetComponentsInChildren include inactive objects.
	/// </summary>
	public static Renderer[] GetAllRenderers(	Transform from,
	                                         	List<Transform> exeptions = null,
	                                         	bool addParticleSystems = false,
	                                         	bool addTrailRenderers = false,
	                                         	bool addLineRenderers = false) {
		List<Renderer> renderers = new List<Renderer>();
		
		MeshRenderer[] meshRenderers = from.GetComponentsInChildren<MeshRenderer>(true);
		renderers.AddRange(meshRenderers);

		if (addParticleSystems) {
			renderers.AddRange(from.GetComponentsInChildren<ParticleSystemRenderer>(true));
			renderers.AddRange(from.GetComponentsInChildren<ParticleRenderer>(true));        
		}
		if (addTrailRenderers) {
			renderers.AddRange(from.GetComponentsInChildren<TrailRenderer>(true));	
		}
		
		if (addLineRenderers) {
			renderers.AddRange(from.GetComponentsInChildren<LineRenderer>(true));	
		}
		return renderers.ToArray();
		
	}
	
	public static Material[] GetAllMaterials(	GameObject from,
	                                         	List<Transform> exeptions = null,
	                                         	bool addParticleSystems = false,
	                                         	bool addTrailRenderers = false,
	                                         	bool addLineRenderers = false) {

		// Reads shared materials, so nothing is instanced. A renderer with an empty
		// sharedMaterials array falls back to its single sharedMaterial.
		Renderer[] renderers = GetAllRenderers(from.transform, exeptions, addParticleSystems, addTrailRenderers, addLineRenderers);
		
		List<Material> materials = new List<Material>();
		foreach (Renderer renderer in renderers) {
			// for each material
			if(renderer.sharedMaterials != null && renderer.sharedMaterials.Length >0) {
				materials.AddRange(renderer.sharedMaterials);
			} else if(renderer.sharedMaterial != null) {
				materials.Add(renderer.sharedMaterial);
			}
		}
		return materials.ToArray();
	}
	
	
	/// <summary>
	/// Sets color on every material instance of each MeshRenderer. It first swaps in the named
	/// shader when Shader.Find locates it; a null or empty name, or an unknown shader, leaves
	/// shaders unchanged.
	/// </summary>
	public static void SetGameObjectColor(GameObject gameObject, Color color, string shaderName = null) {
		if (gameObject == null) {
			return;
		}
		
		Shader shader = null;
		if (shaderName != null && shaderName != string.Empty) {
			shader = Shader.Find(shaderName);
		}
		
		foreach (Renderer renderer in GetAllRenderers(gameObject.transform)) {
			foreach (Material material in renderer.materials) {
				if ( shader != null)
					material.shader = shader;
				material.color = color;
			}
		}
	}
	
	/// <summary>
	/// U is the unsigned angle between a vertex's radial offset and a reference direction
	/// perpendicular to up, divided by 180. V is the magnitude of its offset along the axis. Both
	/// are then stretched to 0..1, so points mirrored across the reference plane, or across origin
	/// along the axis, share coordinates.
	/// </summary>
	public static void MapUVCylindrical(GameObject target,Vector3 origin, Vector3 up, bool assignToUV2 = true)
	{
		up.Normalize();
		Vector3 right = Vector3.right;
		// Cross(up, Vector3.up) would be zero for a vertical axis, so Vector3.right stays the
		// reference in that case.
		if (up != Vector3.up && up != Vector3.down){
			right = Vector3.Cross(up, Vector3.up);
		}
		
		MeshFilter[] filters = target.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter mf in filters)
		{
			Mesh m = null;
			// In play mode mf.mesh yields an instance owned by this filter; outside play mode the
			// shared mesh asset is modified directly.
			if (Application.isPlaying)
				m = mf.mesh;
			else
				m = mf.sharedMesh;
			
			Vector3[] vertices;
			vertices = m.vertices;
			Vector2[] uv = new Vector2[vertices.Length];
			Transform t = mf.transform;
			int i = uv.Length;
			while(--i > -1)
			{
				Vector3 p = t.TransformPoint(vertices[i]);
				
				Vector3 diff = p - origin;
				
				// proj1 is the offset's component along the axis, so point is the nearest point on
				// the axis and diff2 is the radial offset.
				Vector3 proj1 = ProjectVector(diff,up);
				
				Vector3 point = origin + proj1;
				
				Vector3 diff2 = p - point;
				
				float height = proj1.magnitude;
				float angle = Vector3.Angle(diff2, right);
				
				uv[i] = new Vector2((angle/180), height);

			}
			
			// Each mesh is normalised on its own here, whereas MapUVPlanar normalises all meshes
			// together.
			NormalizeUVMap(new Vector2[][]{uv}, Vector2.zero, Vector2.one);
			if (assignToUV2) {
				m.uv2 = uv;
			} else {
				m.uv = uv;
			}
		}
		
	}
	
	/// <summary>
	/// U is the longitude atan2(x, z) shifted from -π..π into 0..1. V reduces to acos(y)/π, the
	/// polar angle from +Y scaled to 0..1, so (0,1,0) gives 0 and (0,-1,0) gives 1. Directions are
	/// taken from mesh-local vertices, so the sphere is centred on the mesh pivot.
	/// </summary>
	public static void MapUVSpherical(GameObject target, bool assignToUV2 = true)
	{
		MeshFilter[] filters = target.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter mf in filters)
		{
			Mesh m = null;
			if (Application.isPlaying)
				m = mf.mesh;
			else
				m = mf.sharedMesh;
			
			Vector3[] vertices;
			vertices = m.vertices;
			Vector2[] uv = new Vector2[vertices.Length];
			int i = uv.Length;
			while(--i > -1)
			{
                Vector3 n = vertices[i].normalized;

                Vector2 ouv = new Vector2(0, 0);

                ouv.x = (Mathf.Atan2(n.x, n.z) + Mathf.PI) / Mathf.PI / 2f;
                ouv.y = (Mathf.Acos(n.y) + Mathf.PI) / Mathf.PI - 1;

                uv[i] = new Vector2(ouv.x, ouv.y);
			}
			
			NormalizeUVMap(new Vector2[][]{uv}, Vector2.zero, Vector2.one);
			if (assignToUV2) {
				m.uv2 = uv;
			} else {
				m.uv = uv;
			}
		}
		
	}
	
	
	
	/// <summary>
	/// Uses the full 0..1 rectangle as the target area.
	/// </summary>
	public static void MapUVPlanar(GameObject target, Vector3 origin, Vector3 forward, float rotationZ, bool assignToUV2 = true)
    {
        MapUVPlanar(target, origin, forward, rotationZ, Vector2.zero, Vector2.one, assignToUV2);
	}
	
	/// <summary>
	/// Projects every vertex under target onto a plane at origin that faces forward and is rolled
	/// by rotationZ degrees. Each point's local x and y become U and V, and all meshes are rescaled
	/// together so they share one mapping that fills uvOffset to uvOffset + uvScale.
	/// </summary>
	public static void MapUVPlanar(GameObject target, Vector3 origin, Vector3 forward, float rotationZ, Vector2 uvOffset, Vector2 uvScale, bool assignToUV2 = true)
	{
        Quaternion rotation = Quaternion.LookRotation(forward,  Quaternion.Euler(0, 0, rotationZ) * Vector3.up);
        Matrix4x4 worldToLocalMatrix = Matrix4x4.TRS(origin, rotation, Vector3.one).inverse;

        MeshFilter[] filters = target.GetComponentsInChildren<MeshFilter>(true);
        int filtersLength = filters.Length;

        Vector2[][] allUVs = new Vector2[filtersLength][];
        Mesh[] meshes = new Mesh[filtersLength];

        for (int f = 0; f < filtersLength; f++)
		{
            MeshFilter meshFilter = filters[f];
            Mesh m = meshFilter.mesh;
            if (m == null)
                continue;

			Vector3[] vertices = m.vertices;
			Vector2[] uvs = new Vector2[vertices.Length];
			
			Transform t = meshFilter.transform;
			int i = uvs.Length;
			while(--i > -1)
			{
				Vector3 p = t.TransformPoint(vertices[i]);
                Vector3 lp = worldToLocalMatrix.MultiplyPoint(p);

                // Assigning the Vector3 to a Vector2 drops z, the depth along forward.
                uvs[i] = lp;
			}

            allUVs[f] = uvs;
		    meshes[f] = m;
		}
        // Normalising all arrays in one pass keeps the relative scale between meshes.
        NormalizeUVMap(allUVs, uvOffset, uvScale);

        for (int f = 0; f < filtersLength; f++)
        {
            Mesh m = meshes[f];
            if (m == null)
                continue;

            if (assignToUV2) {
                m.uv2 = allUVs[f];
            } else {
                m.uv = allUVs[f];
            }
        }
	}

    /// <summary>
    /// Finds the bounding box of the coordinates across every array, then rewrites each value in
    /// place as (value - min) / size * scale + offset. For example, x values spanning 2..6 with
    /// scale 1 and offset 0 map 4 to 0.5. If every value on an axis is equal, size is 0 and that
    /// axis becomes NaN.
    /// </summary>
    private static void NormalizeUVMap(Vector2[][] allUVs, Vector2 uvOffset, Vector2 uvScale)
	{
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        for (int f = 0; f < allUVs.Length; f++)
        {
            Vector2[] uvs = allUVs[f];
            if (uvs == null || uvs.Length == 0)
                continue;

            int i = uvs.Length;
            while (--i > -1)
            {
                Vector2 uvv = uvs[i];
                minX = Mathf.Min(minX, uvv.x);
                minY = Mathf.Min(minY, uvv.y);
                maxX = Mathf.Max(maxX, uvv.x);
                maxY = Mathf.Max(maxY, uvv.y);
            }
        }

        float width = (maxX - minX);
        float height = (maxY - minY);
        for (int f = 0; f < allUVs.Length; f++)
        {
            Vector2[] uvs = allUVs[f];

            int i = uvs.Length;
            while (--i > -1)
            {
                Vector2 uvv = uvs[i];
                uvs[i] = new Vector2(
                    ((uvv.x - minX) / width) * uvScale.x + uvOffset.x,
                    ((uvv.y - minY) / height) * uvScale.y + uvOffset.y
                );
            }
        }
	}
	
	/// <summary>
	/// |a|·cos(angle) equals the dot product with the unit direction, so this returns the vector
	/// projection onto direction. A zero direction yields a zero vector.
	/// </summary>
	public static Vector3 ProjectVector(Vector3 projection, Vector3 direction)
	{
		direction.Normalize();
		return direction * (projection.magnitude * Mathf.Cos(Vector3.Angle(projection, direction) * Mathf.Deg2Rad));
	}
}
