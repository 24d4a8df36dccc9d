/*
 * Each frame, makes sure one watermark instance exists and survives scene loads, parents it under
 * the object named "r_UIRoot", and moves it to the last sibling slot so it draws above its
 * siblings. The root is searched for by name until found. addedToParent is cleared whenever a new
 * instance is made, so the new instance is parented again.
 */
using UnityEngine;

public class WatermarkManager : BaseManager 
{
	#region Private & protected

	[Header("Names")]
	public GameObject watermarkerSource;

	// references
	private GameObject instantiatedWatermark;
	private RectTransform watermarkTransform;

	private GameObject referencedRoot = null;
	private bool addedToParent = false;
	#endregion


	#region Startup & destroy
	public override void Startup(ManagersSystem managerSystem)
	{
		base.Startup(managerSystem);
		addedToParent = false;
	}

	public override void Pause()
	{
	}

	public override void Resume()
	{
	}

	public override void Shutdown()
	{
	}

	public void Update()
	{
		CreateWatermark();
		AddToRoot();
	}

	#endregion


	#region Watermark

	private void CreateWatermark()
	{
		if (watermarkerSource == null)
		{
			// Because Update calls this every frame, the warning repeats every frame while no
			// source is set.
			Jets.LogWarning("No watermark source object set, please do to get watermark");
			return;
		}

		if (instantiatedWatermark == null)
		{
			instantiatedWatermark = Instantiate(watermarkerSource) as GameObject;
			DontDestroyOnLoad(instantiatedWatermark);
			watermarkTransform = instantiatedWatermark.GetComponent<RectTransform>();
			addedToParent = false;
		}
	}

	private void AddToRoot()
	{
		if (referencedRoot == null)
		{
			referencedRoot = GameObject.Find("r_UIRoot");
		}

		if (referencedRoot != null && instantiatedWatermark != null && !addedToParent)
		{
			UGuiHelper.SetParent(referencedRoot.transform, instantiatedWatermark.transform, false);
			addedToParent = true;
		}

		if (addedToParent)
		{
			watermarkTransform.SetAsLastSibling();
		}
	}

	#endregion
}
