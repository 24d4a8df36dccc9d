/*
 * Models a polyline through a point array and samples positions on it by a fraction of its length
 * from 0 to 1. InitDistances builds cumulative segment lengths, and GetPointOnPath searches them.
 * An isDirty flag makes queries rebuild those lengths after construction, Reverse or SetDirty. The
 * segment matched by the last lookup is cached, so queries that move steadily along the path scan
 * only a few segments. Implicit conversions let a Vector3[] and a LinearPath stand in for each
 * other while sharing the same array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class LinearPath
{
	/// <summary>
	/// Editing elements through this array or the indexer leaves the cached lengths stale, so
	/// callers must call SetDirty afterwards.
	/// </summary>
	public Vector3[] points;
	/// <summary>
	/// Holds the cumulative length from points[0] to each point. distances[0] is 0 and the last
	/// entry equals totalDistance.
	/// </summary>
	public float[] distances;
	private float totalDistance;
	
	public LinearPath()
	{
	}
	
	public LinearPath(Vector3[] points)
	{
		this.points = points;
	}

	/// <summary>
	/// Starts true so the first query builds the distances. It stays true while points is null or
	/// empty, so every call retries the build.
	/// </summary>
	private bool isDirty = true;
	public void InitDistances()
	{
		if (points == null || points.Length == 0) {
			return;
		}

		int pCount = points.Length;
	
		// For points (0,0,0), (1,0,0), (3,0,0) this yields distances 0, 1, 3 and a totalDistance
		// of 3.
		distances = new float[pCount];
		totalDistance = 0;
		// The cached segment index is reset because it could point past the end of the rebuilt
		// array.
		oldGetPointOnPathIStart = 0;
		
		distances[0] = 0;
		for (int i = 1; i < pCount; ++i)
		{
			float distance = (points[i - 1] - points[i]).magnitude;
			totalDistance += distance;
			distances[i] = totalDistance;
		}
		
		isDirty = false;
	}
	
	public void SetDirty()
	{
		isDirty = true;
	}
	
	public float GetTotalDistance()
	{
		if (isDirty)
			InitDistances();
		
		return totalDistance;
	}
	
	/// <summary>
	/// Resamples the path at l evenly spaced fractions i/(l-1), so the same number of points ends
	/// up equally spaced along the old polyline. The new array replaces points, and SetDirty forces
	/// the lengths to be recomputed.
	/// </summary>
	public static void RedistrubutePointsOnPath(LinearPath path)
	{
		int l = path.Length;
		float lm = l - 1;

		Vector3[] redist = new Vector3[l];
		int i = l;
		while (--i > -1)
		{
			redist[i] = path.GetPointOnPath(i / lm, false, false);
		}
		path.points = redist;
		path.SetDirty();
	}

	public IEnumerator GetEnumerator()
	{
		return points.GetEnumerator();
	}

	public Vector3 this[int index]
	{
		get
		{
			return points[index];
		}
		set
		{
			points[index] = value;
		}
	}

	public int Length {
		get {
			return points.Length;
		}
	}

	/// <summary>
	/// Reverses the points in place and marks the path dirty. The next query then rebuilds
	/// distances for the new order and starts its segment search at index 0.
	/// </summary>
	public void Reverse()
	{
		if (points != null && points.Length > 0)
		{
			Array.Reverse(points);
		}
		
		if (distances != null && distances.Length > 0)
		{
			Array.Reverse(distances, 1, distances.Length-1);
		}
		
		oldGetPointOnPathIStart = 0;
		isDirty = true;
	}

	/// <summary>
	/// Returns null with a warning for a null or empty array. Passing the fractions in ascending
	/// order lets each lookup start beside the previous segment.
	/// </summary>
	public Vector3[] GetPointsOnPath(float[] curvePositions, bool pathIsClosed = false, bool Slerp = false)
	{
		if (isDirty)
			InitDistances();
		
		if (curvePositions == null || curvePositions.Length == 0) {
			Jets.LogWarning("path null or zero length");
			return null;
		}
		
		Vector3[] posOnPath = new Vector3[curvePositions.Length];
		
		for(int i = 0; i < curvePositions.Length; i++) {
			posOnPath[i] = GetPointOnPath(curvePositions[i], pathIsClosed, Slerp);
		}
		return posOnPath;
	}
	
	/// <summary>
	/// Holds the segment index found by the last lookup. The next search starts beside it and scans
	/// forward or backward depending on which side of distances[index] the target lies.
	/// </summary>
	private int oldGetPointOnPathIStart = 0;
	public Vector3 GetPointOnPath(float curvePosition, bool pathIsClosed = false, bool Slerp = false)
	{
		if (isDirty)
			InitDistances();
		
		if (points == null || points.Length == 0) {
			Jets.LogWarning("path length == 0");
			return Vector3.zero;
		}
		
		if (points.Length == 1)
		{
			return points[0];
		}
		
		int length = distances.Length-1;
		
		// On a closed path the fraction wraps into 0..1: -0.25 becomes 1 + (-0.25 - 0) = 0.75, and
		// 1.25 becomes 0.25. On an open path the value is clamped below instead.
		if (pathIsClosed) {
			if (curvePosition < 0)
				curvePosition = 1+(curvePosition-Mathf.Ceil(curvePosition));
			else if(curvePosition > 1)
				curvePosition -= Mathf.Floor(curvePosition);
		}
		
		// Exact endpoints skip the search. With wrapping, 2.0 becomes 0 and returns the first
		// point, while -1 becomes 1 and returns the last.
		if (curvePosition == 0)
			return points[0];
		if (curvePosition == 1)
			return points[points.Length-1];
		
		Vector3 p = Vector3.zero;
		// Converts the fraction into a distance along the path. Open-path values outside 0..1 land
		// on an endpoint.
		float cDist = Mathf.Clamp01(curvePosition) * totalDistance;

		int iDistanceMin = 0;
		// Example with distances 0, 1, 3 and a cache of 0: fraction 0.5 gives cDist 1.5. The scan
		// passes segment 0, which ends at 1, and stops at segment 1 with t = (1.5 - 1) / (3 - 1) =
		// 0.25. That gives (1.5,0,0), and the cache becomes 1.
		if (cDist >= distances[oldGetPointOnPathIStart]) { // forwards
			iDistanceMin = Mathf.Max(oldGetPointOnPathIStart-1, 0);
			for(int i = iDistanceMin; i < length; ++i)
			{
				float iDistPlus = distances[(i+1)];
				
				if( iDistPlus >= cDist)
				{
					float iDist = distances[i];
					// var newCDist to compensate for rounding errors
					float newCDist = cDist - iDist;
					float t = (newCDist) / (iDistPlus - iDist);
					// A t outside 0..1 is only logged, and the interpolation still uses it.
					if(t > 1 || t < 0)
					   Jets.Log("WTF! Forwards! i: "+i+", absPathPos:"+cDist+", started at: "+oldGetPointOnPathIStart+", iDist: "+iDist+", iDistPlus "+iDistPlus+", lerpT: "+t);
					if(Slerp)
						p = Vector3.Slerp(points[i], points[i+1], t);
					else
						p = Vector3.Lerp(points[i], points[i+1], t);
					oldGetPointOnPathIStart = i;
					break;
				}
			}
		} else { // Backwards
			// Continuing the example, fraction 0.2 gives cDist 0.6, which is below distances[1] =
			// 1. The scan starts at 2 and decrements to 1, where distances[0] = 0 <= 0.6. Then t =
			// (1 - 0.6) / (1 - 0) = 0.4, measured from points[1] back toward points[0], which
			// gives (0.6,0,0).
			iDistanceMin = Mathf.Min(oldGetPointOnPathIStart+1, distances.Length);
			while (--iDistanceMin > 0) {
				float iDistMin = distances[iDistanceMin-1];
				if (iDistMin <= cDist) {
					float iDist = distances[iDistanceMin];

					// var newCDist to compensate for rounding errors
					float newCDist = iDist - cDist;
					float t = (newCDist) / (iDist - iDistMin);
					if(t > 1 || t < 0)
					   Jets.Log("WTF! Backwards! i: "+iDistanceMin+", absPathPos:"+cDist+", started at: "+oldGetPointOnPathIStart+", iDistMin "+iDistMin+", iDist: "+iDist+", lerpT: "+t);
					if(Slerp)
						p = Vector3.Slerp(points[iDistanceMin], points[iDistanceMin-1], t);
					else
						p = Vector3.Lerp(points[iDistanceMin], points[iDistanceMin-1], t);
					oldGetPointOnPathIStart = iDistanceMin;
					break;
				}
			}
		}
		return p;
	}

	public void Dispose()
	{
		points = null;
		distances = null;
	}

	/// <summary>
	/// Wraps the given array without copying, so later edits to that array change the path.
	/// </summary>
	public static implicit operator LinearPath(Vector3[] points)
	{
		return new LinearPath(points);
	}

	/// <summary>
	/// Returns the internal array itself, so edits through it affect the path.
	/// </summary>
	public static implicit operator Vector3[](LinearPath linearPath)
	{
		return linearPath.points;
	}

}
