using System;
using UnityEngine;

/// <summary>
/// Stands in for a Vector3 while the persistence system encodes it (PersistEnvironment's table).
/// </summary>
[Serializable]
public class slimVector3
{
    public float x;
    public float y;
    public float z;

    public slimVector3(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }
}
