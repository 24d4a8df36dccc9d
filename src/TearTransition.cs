/*
 * Plays a page-tear screen transition. It captures the finished frame into a texture, puts that
 * texture on the tear model's materials, and renders the model on its own layer with a private
 * orthographic camera into a render texture. A full-screen RawImage shows that render texture on
 * top of the UI while the tear animation runs. The static helpers start the effect on the instance
 * found in the scene and then switch state at once, and IsBusy lets other code, such as the back
 * button handler, wait until the coroutine finishes. Awake must run first to recentre the model,
 * size the camera and map the UVs.
 */
using UnityEngine;
using System.Collections;

public class TearTransition : MonoBehaviour
{
	/// <summary>
	/// True from the start of RenderScreenAndTransit until its cleanup ends; other code reads it
	/// through the static IsBusy.
	/// </summary>
	public bool isBusy;
	private Transform bbTransform;
	private Transform tearTransform;
	private Animation tearAnimations;
	private Light dirLight;

	private Bounds boundsBB;
	private Bounds boundsContainer;

	private Camera orthoCam;
	private float orthoCamSize;

	/// <summary>
	/// The model, the light and the camera culling mask all use this layer, so the ortho camera
	/// draws only the transition.
	/// </summary>
	private int renderLayerIdx = 30;

	/// <summary>
	/// Only shared materials with exactly this name receive the captured screen.
	/// </summary>
	private string frontMaterialName = "front";
	/// <summary>
	/// Fade rate of the emission per second; at 5 the fade reaches 1 after about 0.2 seconds.
	/// </summary>
	private float shadeInSpeed = 5f;

	private Vector3 offset = new Vector3(0f, 0f, 0f);

	public static void TransitState<T>(StateManager stateManager) where T : BaseState
	{
		TransitStateWithData<T>(stateManager, null);
	}

	public static void TransitStateWithData<T>(StateManager stateManager, object stateData) where T : BaseState
	{
		if (stateManager == null)
			return;

		// With no instance in the scene, the state still changes, just without the effect.
		TearTransition ptt = FindObjectOfType<TearTransition>();
		if (ptt != null)
		{
			// StartTransition only starts the coroutine, so the state change below is not delayed
			// by the effect.
			ptt.StartTransition();
		}

		if (stateData == null)
			stateManager.SetState<T>();
		else
			stateManager.SetStateWithData<T>(stateData, string.Empty);
	}

	public static bool IsBusy
	{
		get
		{
			// Searches the scene on every read and returns false when there is no instance.
			TearTransition ptt = FindObjectOfType<TearTransition>();
			return ptt != null && ptt.isBusy;
		}
	}

	private void Awake()
	{
		// Kept across scene loads, so the effect can outlast the state change it covers.
		DontDestroyOnLoad(gameObject);

		transform.position = Vector3.zero;
		PhysicsHelper.SetLayerRecursively(gameObject, renderLayerIdx);

		bbTransform = transform.FindChild("r_BoundingBox");
		tearTransform = transform.FindChild("r_TearAnimation");

		if (bbTransform != null && tearTransform != null)
		{
			// First we move the whole container + offset so the BB is at offset
			tearTransform.position -= bbTransform.position + offset;

			// Then we set the BB position to offset
			bbTransform.position = Vector3.zero + offset;
			// Solve problem with bb animations
			tearAnimations = tearTransform.gameObject.GetComponentInChildren<Animation>();
			// After animations has been inited we can move everything back to 0,0,0

			// First we move the whole container so the BB is at 0, 0, 0
			tearTransform.position -= bbTransform.position;

			// Then we reset the BB to 0,0,0 too
			bbTransform.position = Vector3.zero;

			// Now we can calculate the boundings
			boundsBB = GameObjectHelper.GetAABoundingBox(bbTransform.gameObject);
			// Bounds are measured after recentring, so the camera size and the UV mapping are both
			// in the frame around the origin.
			boundsContainer = GameObjectHelper.GetAABoundingBox(tearTransform.gameObject, true);

			// The camera's half-height equals the bounding box's half-height, so the box fills the
			// camera vertically.
			orthoCamSize = boundsBB.extents.y;

			// UVs are mapped once here, using the screen aspect ratio as it is at Awake time.
			ApplyPlanarMapping();

			bbTransform.gameObject.SetActive(false);
			tearTransform.gameObject.SetActive(false);
		}

		dirLight = gameObject.GetComponentInChildren<Light>();
		if (dirLight != null)
		{
			dirLight.cullingMask = 1 << renderLayerIdx;
			dirLight.enabled = false;
		}

		// Create an orthographic camera for rendering the transition texture.
		// It is recommended to create the camera at runtime, so that it can not interfere with scene cameras!
		GameObject goc = new GameObject("TearTransitionOrthoCam");
		goc.transform.parent = transform;
		goc.transform.localPosition = new Vector3(0f, 0f, -5f);
		goc.transform.localRotation = Quaternion.identity;

		orthoCam = goc.AddComponent<Camera>();
		orthoCam.isOrthoGraphic = true;
		orthoCam.cullingMask = 1 << renderLayerIdx;
		orthoCam.orthographicSize = orthoCamSize;
		orthoCam.clearFlags = CameraClearFlags.SolidColor;
		orthoCam.backgroundColor = Color.clear;
		orthoCam.farClipPlane = 10;
		goc.SetActive(false);

		// After setup the whole rig is moved 1000 units along x, and the ortho camera moves with
		// it as a child.
		transform.position = new Vector3(1000f, 0f, 0f);
	}

	public void StartTransition()
	{
		StartCoroutine(RenderScreenAndTransit());
	}

	private IEnumerator RenderScreenAndTransit()
	{
		isBusy = true;

		// ReadPixels needs the frame to have finished rendering, so capture waits for end of
		// frame.
		yield return new WaitForEndOfFrame();

		// Rewind animations if any
		if (tearAnimations != null)
		{
			// Rewinding puts the tear animation back at its start for each run.
			tearAnimations.Rewind();
		}

		var rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		if (orthoCam != null)
			orthoCam.targetTexture = rt;
		GameObject rawImgGO = null;
		RectTransform rawImgRect = null;
		GameObject uiRoot = GameObject.Find("r_UIRoot");
		if (uiRoot != null)
		{
			// A RawImage the size of the screen under r_UIRoot shows the camera's render texture;
			// without that root, nothing shows the rendered model.
			rawImgGO = new GameObject(name + "_RawImage", typeof(RectTransform), typeof(UnityEngine.UI.RawImage));
			rawImgRect = rawImgGO.GetComponent<RectTransform>();
			rawImgRect.SetParent(uiRoot.transform);
			rawImgRect.sizeDelta = new Vector2(Screen.width, Screen.height);
			rawImgRect.anchoredPosition = Vector2.zero;
			var rawImage = rawImgGO.GetComponent<UnityEngine.UI.RawImage>();
			rawImage.texture = rt;
		}
		else
		{
			Jets.Log("WTF? No UIRoot?");
		}

		#region Get materials that needs to be updated
		System.Collections.Generic.List<Material> textureMaterials = new System.Collections.Generic.List<Material>();
		SkinnedMeshRenderer[] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (var renderer in renderers)
		{
			Material[] materials = renderer.sharedMaterials != null? renderer.sharedMaterials : renderer.materials;
			if (materials == null)
				continue;
			foreach (var mat in materials)
			{
				if (mat.name == frontMaterialName)
				{
					textureMaterials.Add(mat);
					continue;
				}
			}
		}
		#endregion
		// Copy the game screen texture
		var transitionTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		// Copies the finished frame from the screen; Apply with makeNoLongerReadable set to true
		// uploads it and drops the CPU copy.
		transitionTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		transitionTexture.Apply(false, true);
		transitionTexture.wrapMode = TextureWrapMode.Clamp;

		#region Set game screen texture to materials
		foreach (var mat in textureMaterials)
		{
			mat.mainTexture = transitionTexture;
		}
		#endregion

		// play sound
		AudioManager.Instance.Play(AudioChannelIDX.Default, "PageTear", 1f, false, 0f, Random.Range(0.6f, 1.4f));

		// The model, camera and light are enabled only after the capture, so they are not in the
		// captured frame.
		SetObjectStates(true);

		// Three frames pass before emission is set to 1 and the fade begins.
		yield return null;
		yield return null;
		yield return null;

		foreach (var mat in textureMaterials)
		{
			mat.SetFloat("_Emission", 1f);
		}
		// Start the page flip animation
		if (tearTransform != null)
		{
			// Wait for shade out
			float shadeLerpT = 0f;
			// The exact comparison still ends the loop, because Clamp01 returns exactly 1 once the
			// sum goes past it.
			while (shadeLerpT != 1f)
			{
				// Moved to the last sibling every frame, so it stays drawn above UI added in the
				// meantime.
				if (rawImgRect != null)
					rawImgRect.SetAsLastSibling();
				shadeLerpT = Mathf.Clamp01(shadeLerpT + Time.smoothDeltaTime * shadeInSpeed);
				foreach (var mat in textureMaterials)
				{
					// Emission falls from 1 to 0 along an ease curve as shadeLerpT goes from 0 to
					// 1.
					mat.SetFloat("_Emission", MathHelper.EaseInOutQ(1f - shadeLerpT, 0f, 1f, 1f));
				}
				yield return null;
			}
			// Wait for page flip
			while (tearAnimations != null && tearAnimations.isPlaying)
			{
				if (rawImgRect != null)
					rawImgRect.SetAsLastSibling();
				yield return null;
			}
		}

		// Transition animation done, cleanup things
		Destroy(transitionTexture);

		if (rawImgGO != null)
		{
			Destroy(rawImgGO);
		}

		if (orthoCam != null)
		{
			// The render texture is destroyed through the camera's target.
			Destroy(orthoCam.targetTexture);
		}

		SetObjectStates(false);


		// Cleared only after cleanup, so IsBusy stays true until the captured texture, the
		// RawImage and the render texture are destroyed.
		isBusy = false;
	}

	void SetObjectStates(bool state)
	{
		if (tearTransform != null)
			tearTransform.gameObject.SetActive(state);

		if (orthoCam != null)
			orthoCam.gameObject.SetActive(state);

		if (dirLight != null)
			dirLight.enabled = state;
	}

	// Apply planar UV mapping
	private void ApplyPlanarMapping()
	{
		float srcHalfHeight = orthoCamSize;
		float srcHalfWidth = orthoCamSize * ((float)Screen.width / (float)Screen.height);
		float srcLeft = -srcHalfWidth;
		float targetLeft = boundsContainer.center.x - boundsContainer.extents.x;
		float srcBottom = -srcHalfHeight;
		float targetBottom = boundsContainer.center.y - boundsContainer.extents.y;

		Vector2 planarOffset = new Vector2(-((srcLeft - targetLeft) / (srcHalfWidth * 2f)), -((srcBottom - targetBottom) / (srcHalfHeight * 2f)));
		Vector2 planarScale = new Vector2(boundsContainer.extents.x / srcHalfWidth, boundsContainer.extents.y / srcHalfHeight);
		MaterialHelper.MapUVPlanar(tearTransform.gameObject, Vector3.zero, Vector3.forward, 0f, planarOffset, planarScale, true);
	}

}
