using UnityEngine;

/// <summary>
/// Add this script to an object that prevents raycasting or use the IgnoreRaycast here.
/// It will simply return false to the IsRaycastLocationValid method, and the element will be ignored.
/// </summary>
public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {

	#region ICanvasRaycastFilter implementation

	/// <summary>
	/// Rejecting every point makes raycasts miss this graphic, so clicks reach whatever lies behind
	/// it.
	/// </summary>
	public bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera) {
		return false;
	}

	#endregion
}
