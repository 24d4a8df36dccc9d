/*
 * Value type holding a position with forward and up directions. It can be built implicitly from a
 * Transform, blended with SLerp, and written back with SetMotionData.
 */
using UnityEngine;

public struct MotionData
{
	public Vector3 pos;
	public Vector3 forward;
	public Vector3 up;
	
	public MotionData(Vector3 pos, Vector3 forward)
	{
		this.pos = pos;
		this.forward = forward;
		this.up = Vector3.up;
	}

	public MotionData(Vector3 pos, Vector3 forward, Vector3 up)
	{
		this.pos = pos;
		this.forward = forward;
		this.up = up;
	}
	
	public static MotionData SLerp(MotionData a, MotionData b, float lerpT) // Smooth Lerp
	{
		// Position is interpolated linearly, while both directions use spherical interpolation so
		// they turn rather than cut across.
		return new MotionData(Vector3.Lerp(a.pos, b.pos, lerpT), Vector3.Slerp(a.forward, b.forward, lerpT), Vector3.Slerp(a.up, b.up, lerpT));
	}
	
	public static implicit operator MotionData(Transform trans)
	{
		return new MotionData(trans.position, trans.forward, trans.up);
	}
}

public static class TransformMotionDataExtention
{
	public static void SetMotionData(this Transform target, MotionData data)
	{
		target.position = data.pos;
		// Forward sets the facing and up only orients the roll around it.
		target.rotation = Quaternion.LookRotation(data.forward, data.up);
	}
}
