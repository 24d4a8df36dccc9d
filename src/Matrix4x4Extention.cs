/*
 * Recovers translation, rotation and scale from the columns of a transform matrix.
 */
using UnityEngine;

public static class Matrix4x4Extention
{
	public static Vector3 GetPosition(this Matrix4x4 m)
	{
		return m.GetColumn(3);
	}

	public static Quaternion GetRotation(this Matrix4x4 m)
	{
		Vector3 vector = m.GetColumn(2);
		Vector3 vector2 = m.GetColumn(1);
		// Zero columns, such as from zero scale, are swapped for default axes so that LookRotation
		// gets non-zero directions.
		if (vector == Vector3.zero)
		{
			vector = Vector3.forward;
		}
		if (vector2 == Vector3.zero)
		{
			vector2 = Vector3.up;
		}
		return Quaternion.LookRotation(vector, vector2);
	}

	public static Vector3 GetScale(this Matrix4x4 m)
	{
		// Column lengths are never negative, so a mirrored axis reads back as positive scale.
		return new Vector3(m.GetColumn(0).magnitude, m.GetColumn(1).magnitude, m.GetColumn(2).magnitude);
	}
}
