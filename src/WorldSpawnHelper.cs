using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Static helpers that place and time spline-following actors from an ActorSpawnPointInfo. Each
/// position and rotation query first runs the spline parameter through GetEasedPos, so the spawn
/// distance, the position and the facing all use the same eased mapping.
/// </summary>
public static class ActorHelper {
    /// <summary>
    /// Result is a distance along the spline divided by a speed. The point of interest is clamped
    /// to 0..1 and eased, then scaled by the spline length. The trigger offset is added before the
    /// division, so it is measured in the same length units as the spline.
    /// </summary>
    public static float GetAirplaneSpawnDistance(Spline spline, ActorSpawnPointInfo info) {
        float phase = Mathf.Clamp01(info.splinePointOfInterest);
        phase = GetEasedPos(phase, info);
        // Example with no easing: spline length 100, point of interest 0.5, triggerOffset 10 and a
        // speed of 20 give (100 * 0.5 + 10) / 20 = 3.
        return (spline.Length * phase + info.triggerOffset) / GetSpeed(info.speed);
    }

    /// <summary>
    /// Unlike GetAirplaneSpawnDistance, the input is not clamped here, so callers must pass a value
    /// already in the spline's parameter range.
    /// </summary>
    public static Vector3 GetSplinePos(float splinePos, ActorSpawnPointInfo info, Spline spline) {
        splinePos = GetEasedPos(splinePos, info);
        return spline.GetPositionOnSpline(splinePos);
    }

    /// <summary>
    /// Builds the facing from the spline's tangent and normal at the eased position, then applies
    /// the spawn point's own orientation on top.
    /// </summary>
    public static Quaternion GetSplineRot(float splinePos, ActorSpawnPointInfo info, Spline spline) {
        splinePos = GetEasedPos(splinePos, info);
        Vector3 tangent = spline.GetTangentToSpline(splinePos);
        Vector3 normal = spline.GetNormalToSpline(splinePos);

        // A zero forward vector gives Quaternion.LookRotation no direction to face, so world
        // forward is used instead.
        if(tangent == Vector3.zero) {
            tangent = Vector3.forward;
        }

        // A zero up vector is likewise replaced by world up so the rotation still has a defined
        // roll.
        if(normal == Vector3.zero) {
            normal = Vector3.up;
        }


        // Multiplying info.orientation on the right applies those Euler angles in the spline's
        // local frame, relative to the path direction rather than to world axes.
        return (Quaternion.LookRotation(tangent, normal) * Quaternion.Euler(info.orientation));
    }

    /// <summary>
    /// Only easeIn and easeOut change the value; any other easing setting returns the input
    /// unchanged.
    /// </summary>
    internal static float GetEasedPos(float splinePos, ActorSpawnPointInfo info) {
        switch(info.easing) {
            case ActorEasing.easeIn:
                splinePos = MathHelper.EaseInQ(splinePos, 0f, 1f, 1f);
                break;
            case ActorEasing.easeOut:
               splinePos = MathHelper.EaseOutQ(splinePos, 0f, 1f, 1f);
                break;
        }
        return splinePos;
    }

    /// <summary>
    /// Speeds are read from GlobalGameplaySettings on every call, so changed settings take effect
    /// on the next query. ActorSpeed.none and any unlisted value give 0.
    /// </summary>
    internal static float GetSpeed(ActorSpeed actorSpeed) {
        switch(actorSpeed) {
            case ActorSpeed.none: return 0f;
            case ActorSpeed.slow: return GlobalGameplaySettings.Values.Actors.SpeedSlow;
            case ActorSpeed.normal: return GlobalGameplaySettings.Values.Actors.SpeedNormal;
            case ActorSpeed.fast: return GlobalGameplaySettings.Values.Actors.SpeedFast;
        }
        return 0f;
    }
}

/// <summary>
/// Builds world positions for coins inside a box: either a full grid of lanes, or a spiral that
/// steps around the box outline while moving forward in z.
/// </summary>
public static class CoinPaternHelper {

    public const float CoinSpacing = 3f; // the z distance of coins on the airplane lane
    public const float CoinRowAmount = 6f; // the amount of rows (visible Size of level

    public const int CoinSpiralRowCount = 3; // the amount of coin pickups in a spiral row

    /// <summary>
    /// Uses the box transform's position as the centre and its localScale as the box size in grid
    /// cells. A null info gives null rather than an empty array.
    /// </summary>
    public static Vector3[] GetCoinSpawnPoints(CoinSpawnBoxInfo info) {
        if(info == null)
            return null;

        return GetCoinSpawnPoints(info.transform.position, info.transform.localScale, info.patern, info.spiralCoinsCount);
    }

    /// <summary>
    /// Returned points are world positions, not offsets. For grid, zAmount is the number of coins
    /// per lane. For the spirals, zAmount is the total number of coins across all lanes.
    /// </summary>
    public static Vector3[] GetCoinSpawnPoints(Vector3 center, Vector3 dimension, CoinPaternType patern, int spiralCoinsCount = -1)
    {
        float unitSize = GlobalGameplaySettings.Values.World.UnitSize;
        // The centre is snapped onto the airplane lane grid first, so every generated point lies
        // on lane positions.
        center = WorldSpawnHelper.SnapToAirplaneLane(center);

        Vector3 startPos = center;
        // Each dimension is raised to at least 1, so even a flat or zero-scaled box yields at
        // least one column, one row and one coin.
        dimension.x = Mathf.Max(1,dimension.x);
        dimension.y = Mathf.Max(1,dimension.y);
        dimension.z = Mathf.Max(1,dimension.z);
        // Partial cells round up: an x scale of 2.3 gives 3 columns.
        int xAmount = (int)Mathf.Ceil(dimension.x);
        int yAmount = (int)Mathf.Ceil(dimension.y);
        // Depth is converted from cells to coins: if UnitSize were 2, a z scale of 4.5 gives 4.5 /
        // 3 * 2 = 3 coins.
        int zAmount = (int)Mathf.Ceil((dimension.z / CoinSpacing) * unitSize);
        // Offsets centre the columns and rows on the snapped centre. 3 columns give offset 1 and
        // cells at -1, 0 and +1 units. 4 columns give offset 2 and cells at -2 to +1, so even
        // counts lean toward the negative side.
        int xOffset = Mathf.Max(0,(int)Mathf.Floor(xAmount / 2));
        int yOffset = Mathf.Max(0,(int)Mathf.Floor(yAmount / 2));
        
        // allways use an odd number of amount in z
        int spiralCount = spiralCoinsCount >= 1 ? spiralCoinsCount : CoinSpiralRowCount;
        // spiralCount falls back to CoinSpiralRowCount when the caller passes 0 or a negative
        // value. A single coin keeps startPos at the centre.
        if(zAmount > 1) {
            // zAmount / 2 is integer division, so Round has nothing left to round. Even counts
            // grow by one and odd counts stay the same: 4 becomes 5, and 5 stays 5.
            zAmount = (int)Mathf.Round(zAmount / 2) * 2 + 1;
            // The start is pulled back by half the row, so the row is centred on the box. With 5
            // coins, they sit at -6, -3, 0, +3 and +6 from center.z.
            startPos = new Vector3(center.x, center.y, center.z - Mathf.Floor(zAmount / 2) * CoinSpacing);
        }

        // currentPos is carried between spiral steps, so each step continues in z from where the
        // previous AddRow stopped.
        Vector3 currentPos = startPos;

        List<Vector3> result = new List<Vector3>();

        // A pattern type not handled below leaves the list empty, and an empty array is returned.
        switch(patern) {
            // Every column and row cell gets its own full lane of zAmount coins, all starting at
            // the same z. A 3 by 1 box with 5 coins per lane yields 15 points.
            case CoinPaternType.grid: {
                    for(int x = 0; x < xAmount; x++) {
                        for(int y = 0; y < yAmount; y++) {
                            currentPos = new Vector3(startPos.x + (unitSize * (x - xOffset)), startPos.y + (unitSize * (y - yOffset)), startPos.z);
                            AddRow(ref currentPos, zAmount, result);
                        }
                    }
                }
                break;
#pragma warning disable 0162
            // Walks the outline clockwise as seen with +x right and +y up: top edge left to right,
            // right edge downward, bottom edge right to left, then left edge upward. Each cell
            // gets up to spiralCount coins before moving on, and the loop repeats until zAmount
            // coins exist in total.
            case CoinPaternType.spiralCW: {
                    // The loop always ends: while coins are missing, the first AddRow of a pass
                    // adds at least one, because xAmount and spiralCount are both at least 1.
                    while(result.Count < zAmount) {
                        for(int x = 0; x < xAmount; x++) {
                            currentPos = new Vector3(startPos.x + (unitSize * (x - xOffset)), startPos.y + (unitSize * yOffset), currentPos.z);
                            // Once the total is reached, Mathf.Min yields 0, so the remaining edge
                            // steps of the pass add nothing.
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }

                        // Starts one below the top row, so the corner cell already filled by the
                        // top edge is not visited twice in a row.
                        for(int y = (yAmount - 2); y >= 0; y--) {
                            currentPos = new Vector3(startPos.x + (unitSize * xOffset), startPos.y + (unitSize * (y - yOffset)), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }

                        for(int x = (xAmount - 2); x >= 0; x--) {
                            currentPos = new Vector3(startPos.x + (unitSize * (x - xOffset)), startPos.y + (unitSize * -yOffset), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }

                        for(int y = 1; y < (yAmount - 1); y++) {
                            currentPos = new Vector3(startPos.x + (unitSize * -xOffset), startPos.y + (unitSize * (y - yOffset)), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }
                    }
                }
                break;
#pragma warning restore 0162
            // Mirror of the clockwise walk: top edge right to left, left edge downward, bottom
            // edge left to right, then right edge upward.
            case CoinPaternType.spiralCCW: {
                    while(result.Count < zAmount) {
                        for(int x = (xAmount - 1); x >= 0; x--) {
                            currentPos = new Vector3(startPos.x + (unitSize * (x - xOffset)), startPos.y + (unitSize * yOffset), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }

                        for(int y = (yAmount - 2); y >= 0; y--) {
                            currentPos = new Vector3(startPos.x + (unitSize * -xOffset), startPos.y + (unitSize * (y - yOffset)), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }

                        for(int x = 1; x < xAmount; x++) {
                            currentPos = new Vector3(startPos.x + (unitSize * (x - xOffset)), startPos.y + (unitSize * -yOffset), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }

                        for(int y = 1; y < (yAmount - 1); y++) {
                            currentPos = new Vector3(startPos.x + (unitSize * xOffset), startPos.y + (unitSize * (y - yOffset)), currentPos.z);
                            AddRow(ref currentPos, Mathf.Min(spiralCount, zAmount - result.Count), result);
                        }
                    }
                }
                break;
        }
        return result.ToArray();
    }


    /// <summary>
    /// Appends amount coins in a line along +z, spaced CoinSpacing apart. currentPos is passed by
    /// ref and ends one step past the last coin, which lets the spiral continue seamlessly. An
    /// amount of zero or less adds nothing.
    /// </summary>
    static void AddRow(ref Vector3 currentPos, int amount, List<Vector3> storeTo) {
        for(int i = 0; i < amount; i++) {
            storeTo.Add(currentPos);
            currentPos.z += CoinSpacing;
        }
    }

}

public class CoinSlice {
    public float zValue;
    public List<SpawnpointLocation> coinPositions = new List<SpawnpointLocation>();
    public bool isPickedUp;
}


/// <summary>
/// Drives the global shader switches for world curvature and fog, and bends a position on the CPU
/// with a displacement that grows with distance.
/// </summary>
public static class WorldShaderHelper {

	/// <summary>
	/// Direction of the bend: positions move toward -x and -y as they get farther away in z.
	/// </summary>
	private static Vector3 curveVertexOffset = new Vector3(-1.0f, -1.0f); 
	/// <summary>
	/// Larger values flatten the curve, since the displacement is the squared distance divided by
	/// this.
	/// </summary>
	private static float curveZDistDevide = 256.0f;

	/// <summary>
	/// Global shader floats affect every material that reads these property names, not just one
	/// object.
	/// </summary>
	public static void SetDisplacementAndFog() {
		Shader.SetGlobalFloat("_CurvedWorld", 1.0f);
		Shader.SetGlobalFloat("_Fog", 1.0f);
	}

	public static void ResetDisplacementAndFog() {
		Shader.SetGlobalFloat("_CurvedWorld", 0.0f);
		Shader.SetGlobalFloat("_Fog", 0.0f);
	}

	/// <summary>
	/// Example: a point 32 units ahead of the camera in z gets 32 * 32 / 256 = 4, so it moves by
	/// (-4, -4, 0). A null camera returns the position unchanged.
	/// </summary>
	public static Vector3 CurveWorldPos(Camera cam, Vector3 pos) {

		if(cam == null) {
		return pos;
		}

		// Distance is taken along z only and is squared, so points behind the camera are displaced
		// the same way as points ahead.
		var dist = pos.z - cam.transform.position.z;

		return pos + (curveVertexOffset * Mathf.Max(0.0f,((dist * dist) / curveZDistDevide)));

	}
}

/// <summary>
/// Static helpers for the spawn pipeline. They pick chunks with weighted randomness, choose and
/// toggle chunk layouts, turn layout children into SpawnpointLocation entries, snap values to the
/// world grid, and prepare pooled objects.
/// </summary>
public class WorldSpawnHelper
{
    public WorldSpawnHelper() {

    }

    /// <summary>
    /// Chunks without ResourceChunkInfo or with MissionType.undefined are always skipped, so asking for
    /// None returns an empty list.
    /// </summary>
    public static List<GameObject> FilterChunksByMissionType(List<GameObject> introChunks, MissionType type) {
        // Matching is exact: chunks whose mission type differs from type are dropped too.
        List<GameObject> result = new List<GameObject>();

        foreach(GameObject go in introChunks) {
            ResourceChunkInfo chunkInfo = go.GetComponent<ResourceChunkInfo>();

            if(chunkInfo == null || chunkInfo.missionType == MissionType.undefined)
                continue;

            if(chunkInfo.missionType == type) {
                result.Add(go);
            }
        }
        return result;
    }

    /// <summary>
    /// Weighted random pick where each chunk weighs 1 divided by its count in repetitionTable, so
    /// often-picked chunks become rarer. randomRange is expected in 0..1 and is scaled onto the
    /// cumulative total. The picked chunk's count is then raised.
    /// </summary>
    public static GameObject GetRandomChunkByRange(Dictionary<int, int> repetitionTable, List<GameObject> gameObjects, float randomRange, int excludeID) {

        if(gameObjects == null || gameObjects.Count == 0)
            return null;

        int chunkCount = gameObjects.Count;

        // A single candidate is returned even if it matches excludeID, and its count is not
        // updated.
        if(chunkCount == 1) {
            return gameObjects[0];
        }

        float total = 0.0f;
        float[] preResult = new float[chunkCount];

        
        for(int i = 0; i < chunkCount; i++) {
            GameObject chunkObject = gameObjects[i];

            int id = chunkObject.GetInstanceID();
			// exclude the exactly same chunk
			if(id == excludeID) {
				// The -1 marker is never at or above rand while randomRange is not negative, so
				// the excluded chunk cannot be chosen in the second loop.
				preResult[i] = -1.0f;
				continue;
			}

            // Chunks not yet in the table are added with count 1 here, so the table gains an entry
            // for every candidate considered.
            int count = GetRepetitionCount(repetitionTable, id, excludeID);
			
            float probability = 1.0f / count;
            
            total += probability;
            // preResult holds running totals. Counts 1, 2 and 1 give weights 1, 0.5 and 1, and
            // stored values 1, 1.5 and 2.5.
            preResult[i] = total;
        }

        // Continuing the example, randomRange 0.5 gives rand 1.25. The first stored value at or
        // above it is 1.5, so the second chunk is picked and its count rises to 3.
        float rand = (float)randomRange * total;

        for(int i = 0; i < chunkCount; i++) {
            if(preResult[i] >= rand) {
                GameObject go = gameObjects[i];
                AddRepetitionCount(repetitionTable, go);
                return go;
            }
        }

        // Reached only when rand exceeds every stored total, for instance with randomRange above
        // 1, or when every entry was excluded.
        return null;
    }

    /// <summary>
    /// Besides reading the count, this inserts a starting count of 1 for unseen IDs, so the lookup
    /// has a side effect on the table.
    /// </summary>
    private static int GetRepetitionCount(Dictionary<int, int> repetitionTable, int id, int excludeID) {
       

        if(repetitionTable.ContainsKey(id))
            return repetitionTable[id];

        repetitionTable.Add(id, 1);
        return 1;
    }

    /// <summary>
    /// Only existing entries are raised. A chunk picked by GetRandomChunkByRange already got an
    /// entry from GetRepetitionCount during weighting.
    /// </summary>
    private static void AddRepetitionCount(Dictionary<int, int> repetitionTable, GameObject go) {
        int id = go.GetInstanceID();
        if(repetitionTable.ContainsKey(id))
            repetitionTable[id] += 1;
    }

    /// <summary>
    /// Passes when value is at or below the threshold of the level, and the thresholds rise from
    /// rare to often. Example: 0.4 fails rare and belowAverage, and passes average, aboveAverage
    /// and often. never and always ignore value, and unlisted levels fail.
    /// </summary>
    public static bool TestSpawnProbability(float value, SpawnProbability range) {
        switch(range) {
            case SpawnProbability.never: return false;
            case SpawnProbability.rare: return value <= 0.1666f;
            case SpawnProbability.belowAverage: return value <= 0.3333f;
            case SpawnProbability.average: return value <= 0.5f;
            case SpawnProbability.aboveAverage: return value <= 0.6666f;
            case SpawnProbability.often: return value <= 0.8333f;
            case SpawnProbability.always: return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true only when a mission is set and some collection has an intro chunk with a
    /// defined mission type. That collection's type is then written to currentSceneryType. The
    /// no-mission path always returns false, and it may still change currentSceneryType.
    /// </summary>
    public static bool ValidateCurrentSceneryType(LevelDescriptor levelDescriptor, MissionType missionType, ref ChunkCollectionType currentSceneryType) {
        if(levelDescriptor == null) {
            return false;
        }
        
            // if there is no mission to spawn
            if(missionType == MissionType.undefined) {
                // validate that the spawned location is actually part of the map
                ChunkCollectionType lambdaType = currentSceneryType;
                // The ref parameter is copied into a local because C# does not let a lambda
                // capture a ref parameter.
                if(Array.Find(levelDescriptor.chunkCollections, item => item.type == lambdaType) != null) {
                    return false;
                }

                // if the spawned scenery doesn't exists find & set another (first) one
                ChunkCollectionType[] types = (ChunkCollectionType[])Enum.GetValues(typeof(ChunkCollectionType));
                foreach(ChunkCollectionType type in types) {
                    // Every matching type overwrites the previous one, so the result is the last
                    // enum value, in Enum.GetValues order, that has a collection.
                    if(Array.Find(levelDescriptor.chunkCollections, item => item.type == type) != null) {
                        currentSceneryType = type;
                    }
                }
                Jets.Log("Alter currentSceneryType to: "+ currentSceneryType);
                return false;
            }

            // Collections are scanned in array order. The first one with a qualifying intro chunk
            // wins, whatever that chunk's mission type is compared with missionType.
            foreach(ChunkCollection chunkCollection in levelDescriptor.chunkCollections) {

                // Collections whose Init has not run have a null intro list and are skipped here.
                if(chunkCollection == null || chunkCollection.intro == null || chunkCollection.intro.Count == 0)
                    continue;

                foreach(GameObject check in chunkCollection.intro) {
                    ResourceChunkInfo chunkInfo = check.GetComponent<ResourceChunkInfo>();

                    if(chunkInfo == null || chunkInfo.missionType == MissionType.undefined) {
                        continue;
                    }

                    currentSceneryType = chunkCollection.type;
                    return true;
                }
            }


        return false;
    }

    /// <summary>
    /// Destroys every component of the listed types on each pooled resource object and its
    /// children, inactive ones included. The total is logged.
    /// </summary>
    public static void RemoveRedundentComponents(ObjectPool objectPool, Type[] types) {

        if(objectPool == null || types == null) {
            return;
        }

        int removeCount = 0;
        var pooledChunks = objectPool.GetResourceObjects();
        if(pooledChunks != null && pooledChunks.Length > 0) {

            foreach(var chunk in pooledChunks) {
                foreach(var type in types) {
                    var comps = chunk.GetComponentsInChildren(type, true);
                    int i = comps.Length;
#pragma warning disable 0219
                    // Counts down from the last index to 0. Object.Destroy takes effect at the end
                    // of the frame, so the snapshot array stays valid while looping.
                    while(--i > -1) {
                        GameObject.Destroy(comps[i]);
                        removeCount++;
                    }
#pragma warning restore 0219
                }
            }
        }

        Jets.Log("RemoveRedundentComponents: Removed " + removeCount + " components @ " + (pooledChunks != null ? pooledChunks.Length : 0) + " resources.");
    }

    /// <summary>
    /// At highEndSpecs nothing is removed. Otherwise every ChunkLODGroup whose lod ranks above
    /// maxLodGroup in enum order has its whole GameObject destroyed.
    /// </summary>
    public static void RemoveLODGroups(ObjectPool objectPool, GeomtryLODGroup maxLodGroup) {
        if(objectPool == null) {
            return;
        }

        int removeCount = 0;
        var pooledChunks = objectPool.GetResourceObjects();
        if(maxLodGroup != GeomtryLODGroup.highEndSpecs && pooledChunks != null && pooledChunks.Length > 0) {

            foreach(var go in pooledChunks) {
                var lodGroups = go.GetComponentsInChildren<ChunkLODGroup>(true);
                int i = lodGroups.Length;
                while(--i > -1) {
                    var lodGroup = lodGroups[i];
                    if(lodGroup.lod > maxLodGroup) {
                        GameObject.Destroy(lodGroup.gameObject);
                        removeCount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The cell size is UnitSize divided by subDiv. If UnitSize were 2 and subDiv 2, the cell is 1
    /// and 3.4 snaps to 3. Mathf.Round sends exact halves to the even neighbour, so 2.5 gives 2.
    /// </summary>
    public static float SnapToGridRound(float value, int subDiv = 1) {
        float unitSize = GlobalGameplaySettings.Values.World.UnitSize / (float)subDiv;
        return Mathf.Round(value / unitSize) * unitSize;
    }

    /// <summary>
    /// Always moves up to the next cell boundary: with a cell of 1, 3.1 becomes 4, and values
    /// already on a boundary stay.
    /// </summary>
    public static float SnapToGridCeil(float value, int subDiv = 1) {
        float unitSize = GlobalGameplaySettings.Values.World.UnitSize / (float)subDiv;
        return Mathf.Ceil(value / unitSize) * unitSize;
    }

    /// <summary>
    /// Each axis is rounded on its own to the nearest cell multiple.
    /// </summary>
    public static Vector3 SnapToGrid(Vector3 value, int subDiv = 1) {
        float unitSize = GlobalGameplaySettings.Values.World.UnitSize / (float)subDiv;
        return new Vector3(
            Mathf.Round(value.x / unitSize) * unitSize, 
            Mathf.Round(value.y / unitSize) * unitSize, 
            Mathf.Round(value.z / unitSize) * unitSize
        );
    }

    /// <summary>
    /// Lanes sit at whole cell multiples minus 1. If UnitSize were 2, y 2.4 gives (3.4 / 2) = 1.7,
    /// rounded to 2, so 4 - 1 = 3. The shift is a fixed 1, not half a cell as in the Vector3
    /// overload.
    /// </summary>
    public static float SnapToAirplaneLane(float yValue, int subDiv = 1) {
        float unitSize = GlobalGameplaySettings.Values.World.UnitSize / (float)subDiv;
        return Mathf.Round((yValue + 1.0f) / unitSize) * unitSize - 1f;
    }

    /// <summary>
    /// x and z snap to plain cell multiples. y snaps to cell multiples minus half a cell: if
    /// UnitSize were 2, lanes are at -1, 1, 3, and so on, and y 0.3 becomes 1.
    /// </summary>
    public static Vector3 SnapToAirplaneLane(Vector3 value, int subDiv = 1) {
        float unitSize = GlobalGameplaySettings.Values.World.UnitSize / (float)subDiv;
        float halfUnit = unitSize / 2f;
        return new Vector3(
            Mathf.Round(value.x / unitSize) * unitSize,
            Mathf.Round((value.y + halfUnit) / unitSize) * unitSize - halfUnit,
            Mathf.Round(value.z / unitSize) * unitSize
        );
    }

    /// <summary>
    /// Each Euler angle goes to the nearest multiple of snapAngle: 100 becomes 90 at the default,
    /// and 136 becomes 135 with a snapAngle of 45.
    /// </summary>
    public static Vector3 SnapToDegrees(Vector3 rotation, float snapAngle = 90f) {
        return new Vector3(
            Mathf.Round(rotation.x / snapAngle) * snapAngle,
            Mathf.Round(rotation.y / snapAngle) * snapAngle,
            Mathf.Round(rotation.z / snapAngle) * snapAngle
        );
    }

    /// <summary>
    /// Picks a difficulty from how far game time has progressed, jitters it with rndRange, then
    /// chooses a child named easy, normal or hard. If no child has that name, any layout is used.
    /// Only the chosen layout is left active. The same rndRange drives both the jitter and the
    /// choice among matches.
    /// </summary>
    public static Transform GetRandomLayoutFromChunk(Transform chunk, float rndRange) {

        Transform[] layouts = GetLayoutsFromChunk(chunk);

        if(layouts == null || layouts.Length == 0)
            return null;

        // Progress t runs from 0 to 1 over LayoutDifficultyChangeDuration, starting from
        // LayoutDifficultyStartupOffset.
        float t = Mathf.Clamp01((GameSpeedController.globalGameTime + GlobalGameplaySettings.Values.World.LayoutDifficultyStartupOffset) / GlobalGameplaySettings.Values.World.LayoutDifficultyChangeDuration);


        // rndRange 0 subtracts the full random range, 1 adds it, and 0.5 leaves t unchanged.
        // Example: t 0.5, a range of 0.2 and rndRange 0 give 0.3, which selects easy.
        float rndT = t + Mathf.Lerp(-GlobalGameplaySettings.Values.World.LayoutDifficultyRandomRange, GlobalGameplaySettings.Values.World.LayoutDifficultyRandomRange, rndRange);
        
        string wantedLayoutName = "normal";
        if(rndT < 0.333f) {
            wantedLayoutName = "easy";
        } else if(rndT > 0.666f){
            wantedLayoutName = "hard";
        }

        List<Transform> wantedLayouts = new List<Transform>();
        foreach(Transform trans in layouts) {
            // Names are lowercased before comparing, so "Easy" or "HARD" also match.
            if(trans.name.ToLower() == wantedLayoutName) {
                wantedLayouts.Add(trans);
            }
        }

        Transform wantedlayout = null;
        if(wantedLayouts.Count > 0) {
            wantedlayout = wantedLayouts.GetElementByRange(rndRange);
        } else {
            wantedlayout = layouts.GetElementByRange(rndRange);
        }

        // If nothing was selected, the layouts are left in their current active states.
        if(wantedlayout == null)
            return null;

        // disable all layouts except the wanted one
        foreach(Transform trans in layouts) {
            trans.gameObject.SetActive(trans == wantedlayout);
        }

        return wantedlayout;
    }

    /// <summary>
    /// Returns the direct children of the chunk's descendant named Layouts, in sibling order. The
    /// result is null if the chunk or that node is missing, and empty if the node has no children.
    /// </summary>
    public static Transform[] GetLayoutsFromChunk(Transform chunk) {
        if(chunk == null)
            return null;

        var layoutRoot = chunk.FindChildRecursively("Layouts");

        if(layoutRoot == null)
            return null;

        Transform[] layouts = new Transform[layoutRoot.childCount];

        for(int i = 0; i < layouts.Length; i++) {
            layouts[i] = layoutRoot.GetChild(i);
        }

        return layouts;
    }

    /// <summary>
    /// Turns every layout of the chunk off. GetRandomLayoutFromChunk can switch one back on later.
    /// </summary>
    public static void DisableChunkLayouts(GameObject chunk) {
        if(chunk == null)
            return;

        Transform[] layouts = GetLayoutsFromChunk(chunk.transform);

        if(layouts == null || layouts.Length == 0)
            return;

        foreach(Transform trans in layouts) {
            trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The order matters. Pickups are collected first, so the wing choice and the genericSpecial
    /// override only see pickup entries. The wing is marked before the override runs, so that entry
    /// keeps its wing classification. Props and Actors are appended afterwards, untouched.
    /// lastKnownSpawnPos carries the last wing z between calls.
    /// </summary>
    public static SpawnpointLocation[] FilterSpawnpointsFromLayout(Transform layout, PickupClassification[] genericSpecialOverride, ref float lastKnownSpawnPos) {
        if(layout == null)
            return null;

        List<SpawnpointLocation> result = new List<SpawnpointLocation>();

        FilterSpawnpoints(layout.FindChildRecursively("Pickups"), result);
        SpawnWingByDistance(result, ref lastKnownSpawnPos);
        ChangePickupBySpecialOverride(result, genericSpecialOverride);

        FilterSpawnpoints(layout.FindChildRecursively("Props"), result);
        FilterSpawnpoints(layout.FindChildRecursively("Actors"), result);

        return result.ToArray();
    }

    /// <summary>
    /// Each direct child becomes one entry, even with no spawn info component, in which case it
    /// stays a stationary prop. Checks run prop, then actor, then pickup, and later matches
    /// overwrite type and probability. A child with both actor and pickup info ends as a pickup but
    /// keeps its actor fields.
    /// </summary>
    static void FilterSpawnpoints(Transform layout, List<SpawnpointLocation> storeTo) {
        if(layout == null || layout.childCount == 0)
            return;

        foreach(Transform pickup in layout) {

            SpawnpointLocation spawnInfo = new SpawnpointLocation(pickup) {
                type = SpawnpointLocation.Type.propsStationary,
                pos = pickup.position,
                orientation = pickup.eulerAngles,
                scale = pickup.localScale
            };

            PropSpawnPointInfo propInfo = pickup.gameObject.GetComponent<PropSpawnPointInfo>();
            if(propInfo != null) {
                // The classification list is copied into an array, so later edits to the
                // component's list do not reach this entry.
                spawnInfo.propClassifications = propInfo.classifications != null ? propInfo.classifications.ToArray() : null;
                spawnInfo.probability = propInfo.probability;
            }

            // Actor and pickup info are searched on the child and its descendants, while prop info
            // must sit on the child itself.
            ActorSpawnPointInfo actorInfo = pickup.gameObject.GetComponentInChildren<ActorSpawnPointInfo>();
            if(actorInfo != null && actorInfo.classifications != null && actorInfo.classifications.Count > 0) {

                // Each actor spawnpoint gets its own ActorPathHandler built from its info
                // component.
                ActorPathHandler pathHandler = new ActorPathHandler();
                pathHandler.SetActorInfoComponent(actorInfo);

                spawnInfo.type = SpawnpointLocation.Type.propActor;
                spawnInfo.actorHandler = pathHandler;
                spawnInfo.actorClassifications = actorInfo.classifications.ToArray();
                spawnInfo.actorSpeed = actorInfo.speed;
                spawnInfo.probability = actorInfo.probability;
                
            }

            PickupSpawnPointInfo pickupInfo = pickup.gameObject.GetComponentInChildren<PickupSpawnPointInfo>();
            if(pickupInfo != null && pickupInfo.classification != PickupClassification.none) {
                spawnInfo.type = SpawnpointLocation.Type.pickup;
                spawnInfo.pickupClassification = pickupInfo.classification;
                spawnInfo.probability = pickupInfo.probability;
            }

            storeTo.Add(spawnInfo);
        }
    }

    public static BaseCustomSpawnpoint[] FilterCustomSpawnpoints(Transform layout) {
        if(layout == null)
            return null;

        // Only components on active objects are returned, because includeInactive is not passed.
        return layout.GetComponentsInChildren<BaseCustomSpawnpoint>();
    }

    /// <summary>
    /// Turns each CoinSpawnBoxInfo under the CoinBoxes node into pickup entries, one per generated
    /// coin point, all of type stampBlue with probability always. The result is null when the node
    /// is missing, and empty when no box yields coins.
    /// </summary>
    public static SpawnpointLocation[] FilterCoinBoxesFromLayout(Transform layout, LevelRndData rndData, float time) {
        if(layout == null)
            return null;

        List<SpawnpointLocation> result = new List<SpawnpointLocation>();
        Transform coinBoxesParent = layout.FindChildRecursively("CoinBoxes");

        if(coinBoxesParent == null)
            return null;

        var coinBoxes = coinBoxesParent.gameObject.GetComponentsInChildren<CoinSpawnBoxInfo>();

        foreach(CoinSpawnBoxInfo coinBox in coinBoxes) {
            if(coinBox == null || coinBox.patern == CoinPaternType.none)
                continue;

            if(!CheckCoinboxSpawnAllowed(coinBox))
                continue;

            // The points come back as world positions derived from the box transform, which is why
            // they are stored directly as pos.
            var pattern = CoinPaternHelper.GetCoinSpawnPoints(coinBox);

            if(pattern == null || pattern.Length == 0)
                continue;

            // Every coin entry receives the same unit-sized bounds centred at the origin.
            Bounds dimensions = new Bounds(Vector3.zero, Vector3.one);
            Transform trans = coinBox.transform;

            foreach(Vector3 posOffset in pattern) {

                SpawnpointLocation spawnInfo = new SpawnpointLocation(trans) {
                    type = SpawnpointLocation.Type.propsStationary,
                    pos = posOffset
                };                

                spawnInfo.pickupClassification = PickupClassification.stampBlue;
                spawnInfo.type = SpawnpointLocation.Type.pickup;
                spawnInfo.probability = SpawnProbability.always;
                spawnInfo.SetResourceToWorldBounds(dimensions);

                result.Add(spawnInfo);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// A box is blocked when the current mission appears in its includedMissionTypes. A null or
    /// empty list always allows it. Needs GameplayAccesPoint.Instance and its missionController to
    /// exist.
    /// </summary>
    private static bool CheckCoinboxSpawnAllowed(CoinSpawnBoxInfo coinBox) {
        MissionType currentMission = GameplayAccesPoint.Instance.missionController.GetCurrentMissionType();
        if(coinBox.includedMissionTypes != null && coinBox.includedMissionTypes.Count > 0 && coinBox.includedMissionTypes.Contains(currentMission)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Turns at most one genericSpecial pickup into a wing: the one nearest beyond
    /// lastKnownSpawnPos plus WingSpawnDistance. Example: last 100 and distance 50 give a threshold
    /// of 150. Candidates at z 140, 160 and 200 pick 160, and lastKnownSpawnPos becomes 160.
    /// </summary>
    private static void SpawnWingByDistance(List<SpawnpointLocation> pickups, ref float lastKnownSpawnPos) {
        if(pickups == null || pickups.Count == 0)
            return;

        float comutedSpawnPos = lastKnownSpawnPos + GlobalGameplaySettings.Values.Pickup.WingSpawnDistance;
        float currentDist = float.MaxValue;
        SpawnpointLocation wantedSpawnLocation = null;

        foreach(SpawnpointLocation info in pickups) {

            if(info.type != SpawnpointLocation.Type.pickup || info.pickupClassification != PickupClassification.genericSpecial)
                continue;

            // Strictly greater, so a pickup exactly at the threshold is not a candidate.
            if(info.pos.z > comutedSpawnPos) {
                float newDist = info.pos.z - comutedSpawnPos;
                if(newDist < currentDist) {
                    currentDist = newDist;
                    wantedSpawnLocation = info;
                }
            }
        }

        if(wantedSpawnLocation != null) {
            lastKnownSpawnPos = wantedSpawnLocation.pos.z;
            wantedSpawnLocation.pickupClassification = PickupClassification.wing;
            // Draws a green debug ray above the chosen point, lasting 100 seconds.
            Debug.DrawRay(wantedSpawnLocation.pos, Vector3.up * 2f, Color.green, 100f);
        }


    }

    /// <summary>
    /// Each remaining genericSpecial gets its own draw from UnityEngine.Random, so entries in one
    /// layout can receive different overrides. A null override array leaves them as genericSpecial.
    /// </summary>
    private static void ChangePickupBySpecialOverride(List<SpawnpointLocation> pickups, PickupClassification[] genericSpecialOverride) {
        if(pickups == null || pickups.Count == 0 || genericSpecialOverride == null)
            return;

        foreach(SpawnpointLocation info in pickups) {
            if(info.pickupClassification == PickupClassification.genericSpecial) {
                info.pickupClassification = genericSpecialOverride.GetElementByRange(UnityEngine.Random.Range(0f,1f));
            }
        }

    }

    /// <summary>
    /// Grows bounds by enlarge while keeping their centre, so each side moves out by half: a size
    /// of (2,2,2) plus (0,4,0) becomes (2,6,2). sharedMesh is edited, so every object using that
    /// mesh asset sees the change.
    /// </summary>
    public static void ApplyMeshBoundsEnlargement(GameObject go, Vector3 enlarge) {
        if(go == null || enlarge == Vector3.zero)
            return;

        // cache the updated instance id's
        List<int> boundsSet = new List<int>();
        // update the Meshes
        var meshFilters = go.GetComponentsInChildren<MeshFilter>(true);
        foreach(var meshFilter in meshFilters) {
            var filterMesh = meshFilter.sharedMesh;
            // Mesh IDs already handled are skipped, so a mesh shared by several filters is grown
            // once. Meshes that are not readable are skipped.
            if(filterMesh == null || !filterMesh.isReadable || boundsSet.Contains(filterMesh.GetInstanceID()))
                continue;

            // Bounds are recalculated from the vertices before growing, so repeated calls on the
            // same mesh give the same size rather than stacking.
            filterMesh.RecalculateBounds();
            var bounds = filterMesh.bounds;
            filterMesh.bounds = new Bounds(bounds.center, bounds.size + enlarge);

            boundsSet.Add(filterMesh.GetInstanceID());
        }

        //update the skinned meshes
        var skinnedMeshRenderers = go.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach(var skinnedMeshRenderer in skinnedMeshRenderers) {
            if(skinnedMeshRenderer == null || boundsSet.Contains(skinnedMeshRenderer.GetInstanceID()))
                continue;

            // Skinned bounds are not recalculated first, so each call adds enlarge to whatever
            // localBounds already holds.
            var bounds = skinnedMeshRenderer.localBounds;
            skinnedMeshRenderer.localBounds = new Bounds(bounds.center, bounds.size + enlarge);
            boundsSet.Add(skinnedMeshRenderer.GetInstanceID());
        }
    }

    /// <summary>
    /// Goes through all FX components, inactive ones included. One whose exact runtime type is in
    /// exclusions has its GameObject switched off, and subclasses are not matched. Every other
    /// component's GameObject is switched on and initialised. Active state is per GameObject, so
    /// when two FX components share one, the later component in the array decides.
    /// </summary>
    public static void InitFXComponents(GameObject go, SpawnpointLocation.Type type, object customParam = null, List<Type> exclusions = null) {
        if(go == null)
            return;

        var fxComponents = go.GetComponentsInChildren<BaseFXComponent>(true);
        foreach(var fxComp in fxComponents) {

            if(exclusions != null && exclusions.Count > 0 && exclusions.Contains(fxComp.GetType())) {
                fxComp.gameObject.SetActive(false);
                continue;
            }

            fxComp.gameObject.SetActive(true);
            fxComp.Init(type, customParam);
        }
    }

    /// <summary>
    /// Calls Reset on every FX component, inactive ones included, without changing any active
    /// state.
    /// </summary>
    public static void ResetFXComponents(GameObject go) {
        if(go == null)
            return;

        var fxComponents = go.GetComponentsInChildren<BaseFXComponent>(true);
        foreach(var fxComp in fxComponents) {
            fxComp.Reset();
        }
    }
}


/// <summary>
/// Base for spawnpoints driven by distance, with an outer range and a smaller sub-range, each
/// tracked by its own in or out State. Subclasses must override OnRangeEnter and OnRangeExit,
/// because the base versions throw. OnSubRangeEnter is an optional no-op.
/// </summary>
public class BaseCustomSpawnpoint : MonoBehaviour {

    /// <summary>
    /// Defaults for the outer and inner trigger distances, hidden from the inspector.
    /// </summary>
    [HideInInspector] public float range = 30f;
    [HideInInspector] public float subRange = 10f;

    [HideInInspector] public State state = State.outOfRange;
    [HideInInspector] public State subState = State.outOfRange;

    /// <summary>
    /// The explicit values fix outOfRange at 0 and inRange at 1.
    /// </summary>
    public enum State : int {
        outOfRange = 0,
        inRange = 1,
    }

    public virtual void OnRangeEnter(ObjectPool miscPool) {
        throw new NotImplementedException("FOO! WHAT THE FUCK WHERE YOU THINGKING!"); //override me
    }

    public virtual void OnSubRangeEnter() { 
        //override me
    }

    public virtual void OnRangeExit(ObjectPool miscPool) {
        throw new NotImplementedException("FOO! WHAT THE FUCK WHERE YOU THINGKING!");// override me
    }

}

/// <summary>
/// Serializable group of chunk prefabs of one scenery type, with spawn count limits. The enter,
/// repeat, exit and intro lists stay null until Init sorts chunks into them.
/// </summary>
[Serializable]
public class ChunkCollection {
    public ChunkCollectionType type;
    public int minChunkSpawnCount;
    public int maxChunkSpawnCount;
    public GameObject[] chunks;

    public List<GameObject> enter { get; private set; }
    public List<GameObject> repeat { get; private set; }
    public List<GameObject> exit { get; private set; }

    public List<GameObject> intro { get; private set; }

    /// <summary>
    /// Leaves chunks unset, so it must be assigned before Init runs.
    /// </summary>
    public ChunkCollection() {

    }

    public ChunkCollection(GameObject[] chunks, ChunkCollectionType type, int minChunkSpawnCount, int maxChunkSpawnCount) {
        this.chunks = chunks;
        this.type = type;
        this.minChunkSpawnCount = minChunkSpawnCount;
        this.maxChunkSpawnCount = maxChunkSpawnCount;
    }

    /// <summary>
    /// Each call rebuilds all four lists from chunks, replacing any earlier sorting.
    /// </summary>
    public void Init(bool applyRarity = true) {
        InitChunks(applyRarity);
    }

    private void InitChunks(bool applyRarity) {
        enter = new List<GameObject>();
        repeat = new List<GameObject>();
        exit = new List<GameObject>();

        intro = new List<GameObject>();

        foreach(GameObject go in chunks) {
            ResourceChunkInfo chunkInfo = go.GetComponent<ResourceChunkInfo>();
            // Chunks without ResourceChunkInfo count as repeat chunks. A placement outside the
            // four handled values goes into no list.
            if(chunkInfo == null || chunkInfo.placement == ChunkPlacementType.repeat) {
                repeat.Add(go);
            } else if(chunkInfo.placement == ChunkPlacementType.enter) {
                enter.Add(go);
            } else if(chunkInfo.placement == ChunkPlacementType.exit) {
                exit.Add(go);
            } else if(chunkInfo.placement == ChunkPlacementType.intro) {
                intro.Add(go);
            }
        }
    }
}
