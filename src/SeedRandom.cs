/*
 * Wraps System.Random together with its seed so the seed can be serialized; assigning a different
 * seed rebuilds the generator, restarting its sequence.
 */
using UnityEngine;
using System;

[Serializable]
public class SeedRandom {
    System.Random rnd;
    public SeedRandom() {
        rnd = new System.Random (seed);
    }
	
    public SeedRandom(int seed) {
        this.seed = seed;
        rnd = new System.Random(seed);
    }

    int _seed;
    public int seed {
        get { return _seed; }
        set {
            // Assigning the current seed again is ignored, so the running sequence is not
            // restarted.
            if (_seed != value) {
                _seed = value;
                rnd = new System.Random(seed);
            }
        }
    }

    public int Range(int min, int max) {
        return rnd.Next (min, max);
    }

    /// <summary>
    /// Interpolates between min and max with a sample in [0, 1).
    /// </summary>
    public float Range(float min, float max) {
        return Mathf.Lerp(min, max, (float)rnd.NextDouble ());
    }

    public float Next() {
        return (float)rnd.NextDouble ();
    }
}
