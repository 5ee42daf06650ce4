using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Start also runs in edit mode, which is why Apply must choose between Destroy and
/// DestroyImmediate.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
	public bool destroyAfterOptimized;
	public int frameToWait;
	public string combinedMeshName = "Combined Mesh";
	public ShadowCastingMode shadowCasting = ShadowCastingMode.On;
	public bool receiveShadow = true;
	public bool combineOnStart = true;

	/// <summary>
	/// General result of combine operation. Use it to apply combined mesh
	/// on any gameobject.
	/// </summary>
	public class CombineResult
	{
		public Mesh mesh;
		public Material[] materials;
	}
	/// <summary>
	/// Set by Combine(), so a combine already done from the context menu is not repeated in Start.
	/// </summary>
	bool combined = false;

	void Start()
	{
		if(combined) return;

		// Otherwise CombineLate waits frameToWait frames, none when it is 0, and then combines.
		if (combineOnStart && frameToWait == 0)
		{
			Combine();
		}
		else if (combineOnStart)
		{
			StartCoroutine(CombineLate());
		}
	}

	IEnumerator CombineLate()
	{
		for (int i = 0; i < frameToWait; i++)
        {
            // Each yield waits one frame.
            yield return 0;
        }
		Combine();
	}

	/// <summary>
	/// Apply provided combined mesh to provided gameobject
	/// </summary>
	/// <param name="result"></param>
	/// <param name="go"></param>
	/// <param name="destroy">Should this script destroy children gameobjects after optimization</param>
	/// <param name="cast"></param>
	/// <param name="receive"></param>
	public static void Apply(CombineResult result, GameObject go, bool destroy, 
		ShadowCastingMode cast, bool receive = true)
	{
		// Uses the same filter as Combine(go): active in hierarchy with an enabled renderer. Only
		// meshes that went into the result are hidden or destroyed. The list includes go itself.
		var filters = go.GetComponentsInChildren<MeshFilter>(true);
		foreach (MeshFilter f in filters)
		{
			if (!f.gameObject.activeInHierarchy)
				continue;
			Renderer r = f.GetComponent<Renderer>();
			if (r == null || !r.enabled)
				continue;

			// Destroy is deferred and needs play mode. In edit mode only DestroyImmediate works.
			if (Application.isPlaying && destroy && r.gameObject != go)
				GameObject.Destroy(r.gameObject);
			else if (destroy && r.gameObject != go)
				GameObject.DestroyImmediate(r.gameObject);
			else
				r.enabled = false;
		}

		var filter = go.GetComponent<MeshFilter>();
		if (filter == null)
			filter = go.AddComponent<MeshFilter>();
		var mr = go.GetComponent<MeshRenderer>();
		if (mr == null)
			mr = go.AddComponent<MeshRenderer>();

		filter.sharedMesh = result.mesh;
		mr.materials = result.materials;
		// Re-enables go's own renderer, which the loop above may have disabled.
		mr.enabled = true;
		mr.shadowCastingMode = cast;
		mr.receiveShadows = receive;
	}

	/// <summary>
	/// Returns combined mesh calculated from all gameobjects
	/// and it's children associated with provided one.
	/// </summary>
	/// <param name="go">Gameobject to work with.</param>
	/// <returns>Combined mesh</returns>
	public static CombineResult Combine(GameObject go)
	{
		var filters = go.GetComponentsInChildren<MeshFilter>(true);
		// Vertices are brought into go's local space, so the result renders correctly under go's
		// own transform.
		var xform = go.transform.worldToLocalMatrix;
		var combines = new Dictionary<Material, List<CombineInstance>>();
		foreach (MeshFilter f in filters)
		{
			if (!f.gameObject.activeInHierarchy)
				continue;
			Renderer r = f.GetComponent<Renderer>();
			if (r == null || !r.enabled)
				continue;

			CombineInstance ci = new CombineInstance();
			ci.mesh = f.sharedMesh;
			ci.transform = xform * f.transform.localToWorldMatrix;
			if (ci.mesh == null)
				continue;

			// Assumes the renderer has at least subMeshCount materials. Otherwise the indexing
			// below throws.
			for (int i = 0; i < ci.mesh.subMeshCount; i++)
			{
				Material m = r.sharedMaterials[i];
				if (m == null)
					continue;

				List<CombineInstance> combine;
				if (!combines.TryGetValue(m, out combine))
				{
					combine = new List<CombineInstance>();
					combines.Add(m, combine);
				}
				// CombineInstance is a struct, so each Add stores a copy carrying its own
				// subMeshIndex.
				ci.subMeshIndex = i;
				combine.Add(ci);
			}
		}

		var submeshes = new Mesh[combines.Count];
		var massCombine = new CombineInstance[combines.Count];
		int n = 0;
		foreach (var m in combines)
		{
			submeshes[n] = new Mesh();
			// Merges every part that shares one material into a single submesh.
			submeshes[n].CombineMeshes(m.Value.ToArray(), true);
			massCombine[n] = new CombineInstance();
			massCombine[n].mesh = submeshes[n];
			massCombine[n].subMeshIndex = 0;
			n++;
		}

		CombineResult result = new CombineResult();
		result.mesh = new Mesh();
		// Keeps one submesh per material. Matrices are not applied because the transforms were
		// already used above.
		result.mesh.CombineMeshes(massCombine, false, false);
		result.mesh.name = go.name + "(Combined)";

		// Destory all temporary meshes. They are no longer needed
		foreach (var m in submeshes)
		{
			// The temporary per-material meshes are runtime objects, so they must be destroyed
			// explicitly to avoid leaking.
			m.Clear();
			GameObject.DestroyImmediate(m);
		}

		// Taken from the same unchanged dictionary as the loop above, so material n matches
		// submesh n.
		result.materials = combines.Keys.ToArray();
		return result;
	}

	/// <summary>
	/// Combine this gameobject and it's children on call
	/// </summary>
	[ContextMenu("Combine Now")]
	public void Combine()
	{
		CombineResult result = Combine(gameObject);
		Apply(result, gameObject, destroyAfterOptimized, 
			shadowCasting, receiveShadow);
		combined = true;
	}

}
