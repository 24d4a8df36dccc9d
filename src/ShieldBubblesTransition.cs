using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a captured frame of the screen on bubble meshes that rise, sway and shrink away. An
/// orthographic camera of its own draws them, and it sees only layer renderLayerIdx.
/// </summary>
public class ShieldBubblesTransition : MonoBehaviour
{
	private float moveDist = 5f;
	private float paraDist = 0.5f;
	private float paraSpeed = 15f;
	private float targetScale = 0.2f;
	private float duration = 2f;
	private float lerpOffsetMax = 0.75f;
	/// <summary>
	/// The bubbles, the bounding box and the camera's culling mask all use this layer, so the
	/// camera draws nothing from the scene.
	/// </summary>
	private int renderLayerIdx = 30;

	public bool debugMode = false;

	/// <summary>
	/// -1 means idle. StartTransition ignores calls while a run holds this value in [0, 1].
	/// </summary>
	private float stateLerpT = -1f;

	private Transform containerTransform;
	private Transform bbTransform;
	private Transform[] bubbles;

	private Bounds boundsBB;
	private Bounds boundsContainer;

	private bool isEnabled;

	private Material bubblesMat;
	private Camera orthoCam;
	private float orthoCamSize;

	private Vector3[] bubbleIdentPos;
	private Vector3[] bubbleIdentScale;
	private float[] bubbleTimeOffsets;
	private float[] bubbleParaSpeed;

	private float animStartTimestamp;

	private void Awake()
	{
		transform.position = Vector3.zero;
		PhysicsHelper.SetLayerRecursively(gameObject, renderLayerIdx);

		bbTransform = transform.FindChild("r_BoundingBox");
		containerTransform = transform.FindChild("r_BubblesContainer");

		if (bbTransform != null && containerTransform != null)
		{
			// First we move the whole container so the BB is at 0, 0, 0
			containerTransform.position -= bbTransform.position;

			// Then we reset the BB to 0,0,0 too
			bbTransform.position = Vector3.zero;

			// Now we can calculate the boundings
			boundsBB = GameObjectHelper.GetAABoundingBox(bbTransform.gameObject);
			boundsContainer = GameObjectHelper.GetAABoundingBox(containerTransform.gameObject, true);

			// The camera's half height equals the bounding box's half height, so the box fills the
			// view vertically.
			orthoCamSize = boundsBB.extents.y;

			bbTransform.gameObject.SetActive(false);
			containerTransform.gameObject.SetActive(false);

			int n = containerTransform.childCount;
			if (n > 0)
			{
				bubbles = new Transform[n];
				bubbleIdentPos = new Vector3[n];
				bubbleIdentScale = new Vector3[n];
				bubbleTimeOffsets = new float[n];
				bubbleParaSpeed = new float[n];

				// Each bubble's random start delay is at most lerpOffsetMax / n. For example, 30
				// bubbles give up to 0.75 / 30 = 0.025.
				float f = lerpOffsetMax / (float)n;
				for (int i = 0; i < n; i++)
				{
					Transform t = containerTransform.GetChild(i);
					bubbles[i] = t;
					bubbleIdentPos[i] = t.localPosition;
					bubbleIdentScale[i] = t.localScale;
					bubbleTimeOffsets[i] = Random.Range(0f, f);
					bubbleParaSpeed[i] = Random.Range(-paraSpeed, paraSpeed);
				}

				// Only the first bubble's shared material gets the captured frame, so every bubble
				// must use that same material.
				bubblesMat = bubbles[0].renderer.sharedMaterial;
			}

			ApplyPlanarMapping();
		}

		// Create an orthographic camera for rendering the transition texture.
		// It is recommended to create the camera at runtime, so that it can not interfere with scene cameras!
		GameObject goc = new GameObject("ShieldBubblesOrthoCam");
		goc.transform.parent = transform;
		goc.transform.localPosition = new Vector3(0f, 0f, -1f);
		goc.transform.localRotation = Quaternion.identity;

		orthoCam = goc.AddComponent<Camera>();
		orthoCam.isOrthoGraphic = true;
		orthoCam.cullingMask = 1 << renderLayerIdx;
		orthoCam.orthographicSize = orthoCamSize;
		// Nothing is cleared, so the bubbles are drawn over the frame already on screen.
		orthoCam.clearFlags = CameraClearFlags.Nothing;
		orthoCam.backgroundColor = Color.clear;
		goc.SetActive(false);
	}

	public void StartTransition(float delay)
	{
		if (stateLerpT != -1f)
			return;

		StartCoroutine(RenderScreenAndTransit(delay));
	}

	private IEnumerator RenderScreenAndTransit(float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		// ReadPixels must run after the frame has been rendered, or it copies an incomplete
		// buffer.
		yield return new WaitForEndOfFrame();

		// Copy the game screen texture
		var transitionTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		transitionTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		// Uploads the texture without mipmaps and drops the CPU-side copy.
		transitionTexture.Apply(false, true);
		transitionTexture.wrapMode = TextureWrapMode.Clamp;

		if (bubblesMat != null)
			bubblesMat.mainTexture = transitionTexture;

		if (containerTransform != null)
			containerTransform.gameObject.SetActive(true);

		if (orthoCam != null)
			orthoCam.gameObject.SetActive(true);

		if (debugMode)
		{
			// For debugging, set opacity to 0, so we can see the game screen in the background
			if (bubblesMat != null)
				bubblesMat.SetFloat("_Opaque", 0f);

			ApplyPlanarMapping();

			yield return new WaitForSeconds(2f);
		}

		// Start the transition animation
		stateLerpT = 0f;
		// Real time keeps the animation running even when Time.timeScale is 0.
		animStartTimestamp = Time.realtimeSinceStartup;
		while (stateLerpT < 1f)
		{
			UpdateAnimation();
			yield return null;
		}
		// Returning to -1 lets StartTransition accept the next run.
		stateLerpT = -1f;

		// Transition animation done, cleanup things
		Destroy(transitionTexture);

		if (orthoCam != null)
			orthoCam.gameObject.SetActive(false);

		if (containerTransform != null)
			containerTransform.gameObject.SetActive(false);

		// Make sure all bubbles are reset for the next transition run
		if (bubbles != null && bubbleIdentPos != null && bubbleIdentPos.Length == bubbles.Length)
		{
			for (int i = 0, n = bubbles.Length; i < n; i++)
			{
				bubbles[i].localPosition = bubbleIdentPos[i];
				bubbles[i].localScale = bubbleIdentScale[i];
			}
		}
	}

	// Apply planar UV mapping to the bubbles so that they reflect the backround. No fancy, just fake.
	private void ApplyPlanarMapping()
	{
		float srcHalfHeight = orthoCamSize;
		// Width follows the screen aspect. For example, orthoCamSize 5 at 1920x1080 gives a half
		// width of 8.89.
		float srcHalfWidth = orthoCamSize * ((float)Screen.width / (float)Screen.height);
		float srcLeft = -srcHalfWidth;
		float targetLeft = boundsContainer.center.x - boundsContainer.extents.x;
		float srcBottom = -srcHalfHeight;
		float targetBottom = boundsContainer.center.y - boundsContainer.extents.y;

		// Places the container's bounds inside the [0, 1] UV range of the captured frame. If the
		// container's left edge equals the screen's left edge, offset x is 0.
		Vector2 planarOffset = new Vector2(-((srcLeft - targetLeft) / (srcHalfWidth * 2f)), -((srcBottom - targetBottom) / (srcHalfHeight * 2f)));
		Vector2 planarScale = new Vector2(boundsContainer.extents.x / srcHalfWidth, boundsContainer.extents.y / srcHalfHeight);
		MaterialHelper.MapUVPlanar(containerTransform.gameObject, Vector3.zero, Vector3.forward, 0f, planarOffset, planarScale, false);
	}

	// Specific animation - you can add more when required
	// We need to add very specific timings per bubble to avoid collision
	private void UpdateAnimation()
	{
		// Needs bubbles to be set, which happens only when the container had at least one child.
		int n = bubbles.Length;
		float Offset = lerpOffsetMax / (float)n;
		float t = (Time.realtimeSinceStartup - animStartTimestamp);
		stateLerpT = Mathf.Clamp01(t / duration);

		for (int i = 0; i < n; i++)
		{
			// Global progress is stretched by 1 / (1 - 0.75) = 4 and staggered per bubble. The
			// largest offset stays below 0.75, so every bubble reaches tn = 1 by stateLerpT
			// 0.4375, which is 0.875 s of the 2 s run.
			float tn = Mathf.Clamp01(stateLerpT / (1f - lerpOffsetMax) - Offset * i - bubbleTimeOffsets[i]);
			Transform b = bubbles[i];

			float t1 = MathHelper.EaseInCubic(tn, 0f, 1f, 1f);
			float param = paraDist * tn;
			b.localPosition = bubbleIdentPos[i] + new Vector3(Mathf.Sin(t1 * bubbleParaSpeed[i]) * param, moveDist * t1, 0f);
			b.localScale = bubbleIdentScale[i] * Mathf.Lerp(1f, targetScale, t1);
		}

		if (bubblesMat != null)
			bubblesMat.SetFloat("_Opaque", Mathf.Clamp01(stateLerpT * 3f - 0.3f));
	}

	private void Update()
	{
		if (debugMode)
		{
			if (Input.GetKeyUp(KeyCode.Alpha0))
			{
				StartTransition(0f);
			}
		}
	}
}
