using UnityEngine;

public static partial class DebugHelper
{
    /// <summary>
    /// The box's world center and its size scaled by the transform, unrotated; the rotation comes
    /// out apart so a caller can draw or test the box turned.
    /// </summary>
    public static void GetBoxColliderBounds(BoxCollider collider, out Bounds bounds, out Quaternion rotation)
    {
        Matrix4x4 local = collider.transform.localToWorldMatrix;
        Matrix4x4 trs = local * Matrix4x4.TRS(collider.center, Quaternion.identity, Vector3.one);

        bounds = new Bounds(trs.GetPosition(), Vector3.Scale(trs.GetScale(), collider.size));
        rotation = trs.GetRotation();
    }
}
