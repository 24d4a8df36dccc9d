/*
 * Records random values and their timestamps in two parallel lists that stay the same length;
 * AddValue returns its input so that it can be used inline.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RandomHistory
{
    public List<float> values = new List<float>();
    public List<float> timeStamps = new List<float>();

    public float AddValue(float value, float timestamp)
    {
        values.Add(value);
        timeStamps.Add(timestamp);

        return value;
    }

    public void Reset()
    {
        values.Clear();
        timeStamps.Clear();
    }
}
