/*
 * Holds one seeded random stream per level-generation concern, so that each stream can be replayed
 * on its own from a single saved seed. ResetRandoms derives each stream's seed from
 * saveData.rndSeed plus a fixed offset. The Get...RndValue methods draw the next value from a
 * stream and record it, with a caller-supplied time, in that stream's RandomHistory. Init must run
 * before those methods, because curveData is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelRndSaveData
{
    public int rndSeed = 0;
}

[System.Serializable]
public class LevelRndData
{
    /// <summary>
    /// Keyed by the stream objects, with one history per stream.
    /// </summary>
    Dictionary<object, RandomHistory> curveData = null;

    SeedRandom
        baseRandom = new SeedRandom(),
        chunkChangeRandom = new SeedRandom(),
        chunkCountRandom = new SeedRandom(),
        chunkFlipRandom = new SeedRandom(),
        chunkLayoutRandom = new SeedRandom(),
        propRandom = new SeedRandom(),
        pickupRandom = new SeedRandom(),
        coinBoxRandom = new SeedRandom(),
        minigameRandom = new SeedRandom();

    public LevelRndSaveData saveData = new LevelRndSaveData();

    public void Init()
    {
        // The seeds are reset with offset 0 before the histories are created, so every history
        // starts empty.
        ResetRandoms(0);

        curveData = new Dictionary<object, RandomHistory>()
        {
            { baseRandom, new RandomHistory()},
            { chunkChangeRandom, new RandomHistory() },
            { chunkCountRandom, new RandomHistory() },
            { chunkFlipRandom, new RandomHistory() },
            { chunkLayoutRandom, new RandomHistory() },
            { propRandom, new RandomHistory() },
            { pickupRandom, new RandomHistory() },
            { coinBoxRandom, new RandomHistory() },
            { minigameRandom, new RandomHistory() }
        };
    }

    /// <summary>
    /// Only baseRandom and chunkChangeRandom include seedOffset; for example, rndSeed 10 with
    /// offset 1 gives 11 and 81662, while propRandom stays at 28178 for any offset.
    /// </summary>
    public void ResetRandoms(int seedOffset)
    {
        // set seeds
        baseRandom.seed = saveData.rndSeed + seedOffset;
        chunkChangeRandom.seed = saveData.rndSeed + seedOffset + 81651;
        chunkCountRandom.seed = saveData.rndSeed + 256165;
        chunkFlipRandom.seed = saveData.rndSeed + 681461;
        chunkLayoutRandom.seed = saveData.rndSeed + 952682;
        propRandom.seed = saveData.rndSeed + 28168;
        pickupRandom.seed = saveData.rndSeed + 768425;
        coinBoxRandom.seed = saveData.rndSeed + 885522;
        minigameRandom.seed = saveData.rndSeed + 5265;
    }

    public float GetBaseRndValue(float time)
    {
        return curveData[baseRandom].AddValue(baseRandom.Next(), time);
    }

    public float GetChunkChangeRndValue(float time)
    {
        return curveData[chunkChangeRandom].AddValue(chunkChangeRandom.Next(), time);
    }

    /// <summary>
    /// Not recorded in any history; the cast truncates toward zero, so 2.9 becomes 2.
    /// </summary>
    public int GetChunkCountRndRange(float min, float max)
    {
        return (int)chunkCountRandom.Range(min, max);
    }

    public float GetChunkFlipRndValue(float time)
    {
        return curveData[chunkFlipRandom].AddValue(chunkFlipRandom.Next(), time);
    }

    public float GetChunkLayoutRndValue(float time)
    {
        return curveData[chunkLayoutRandom].AddValue(chunkLayoutRandom.Next(), time);
    }

    public float GetPropsRndValue(float time)
    {
        return curveData[propRandom].AddValue(propRandom.Next(), time);
    }

    public float GetPickupRndValue(float time)
    {
        return curveData[pickupRandom].AddValue(pickupRandom.Next(), time);
    }

    public float GetCoinBoxRndValue(float time)
    {
        return curveData[coinBoxRandom].AddValue(coinBoxRandom.Next(), time);
    }

    public float GetMinigameRndValue(float time)
    {
        return curveData[minigameRandom].AddValue(minigameRandom.Next(), time);
    }
}
