/*
 * Sets up the pigeon variant of the hit-and-run mission and shapes how its actor moves. The
 * constructor picks the mission type, resource paths and sounds. The three overrides then build
 * the actor's flight geometry: an arched, jittered node path out to a target, a four-point escape
 * spline around the player airplane, and placement with a wobble along any given spline. Actor,
 * player airplane, escape spline, target and offsets are inherited members shared by these
 * methods.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using DG.Tweening;
 

public class HitAndRun_PigeonMissionHandler : HitAndRunMissionHandler {


    public float moveToPathCatchupDistance = 2.0f;
    /// <summary>
    /// Distance along z added past the start position and taken off before the target, giving
    /// straight approach and landing stretches.
    /// </summary>
    public float moveToPathLandingDistance = 4.0f;
    /// <summary>
    /// Spacing that sets how many middle nodes the path gets.
    /// </summary>
    public float moveToPathNodesInterval = 8.0f;
    /// <summary>
    /// Largest x and y jitter, scaled by the arch so the ends stay steady.
    /// </summary>
    public Vector2 moveToPathRandomness = new Vector2(5f, 1f);
    /// <summary>
    /// Peak height of the arch; it lifts nodes only while it is above the start height.
    /// </summary>
    public float moveToPathParabol = 6.0f;



    public HitAndRun_PigeonMissionHandler() : base() {
        missionType = MissionType.hitAndRun_Pigeon;
 
        loadPath_ActorPrefab = "Missions/HitAndRun/r_HitAndRun_PigeonActor";
        loadPath_HitParticles = "Missions/HitAndRun/r_Particles_Pigeon_Hit";
        loadPath_TrailParticles = "Missions/HitAndRun/r_Particles_Pigeon_Fly";
        missionIntroSound = "MissionIntroPigeon";
        missionGameplayStartSound = "PigeonFlying";
    }



    protected override Vector3[] CreateMoveToTargetNodes(Transform target)
    {
        if (playerAirplane == null || target == null)
            return null;


        Vector3 targetPos = target.position;
        // The lane-snapped position is used only for the behind-the-player check.
        Vector3 playerPosInLane = WorldSpawnHelper.SnapToAirplaneLane(playerAirplane.position, 1);

        if (targetPos.z < playerPosInLane.z)
        {
            Jets.LogError("TargetPos behind player!");
            return null;

        }

        Vector3 startPos = actorStateStartPos + new Vector3(0f, 0f, moveToPathLandingDistance);
        Vector3 endPos = targetPos + new Vector3(0f, 0f, -moveToPathLandingDistance);


        List<Vector3> pathNodes = new List<Vector3>();
        pathNodes.Add(actorStateStartPos);


        float distance = (endPos - startPos).magnitude;
        // For example, distance 20 and interval 8 give two segments, with nodes at t = 0 and t =
        // 0.5. Below one interval, the loop adds no middle nodes.
        float segmentCount = Mathf.Floor(distance / moveToPathNodesInterval);
        float lerpTInterval = 1.0f / segmentCount;

        for (int i = 0; i < segmentCount; i++)
        {
            float lerpT = i * lerpTInterval;
            // sin(tπ) is 0 at t = 0 and 1 at t = 0.5. The first loop node therefore sits exactly
            // on startPos, while the midpoint gets the full lift and up to ±5 x and ±1 y jitter
            // with the defaults.
            float parabolLerpT = Mathf.Sin(lerpT * Mathf.PI);
            Vector2 randomness = parabolLerpT * moveToPathRandomness;
            Vector3 node = Vector3.Lerp(startPos, endPos, lerpT);
            node += new Vector3(0f, parabolLerpT * Mathf.Max(0f, moveToPathParabol - startPos.y), 0f);
            node += new Vector3(UnityEngine.Random.Range(-randomness.x, randomness.x), UnityEngine.Random.Range(-randomness.y, randomness.y), 0f);
            pathNodes.Add(node);
        }
        // Ending on endPos then the target makes the last stretch a straight line along z.
        pathNodes.Add(endPos);
        pathNodes.Add(targetPos);
        return pathNodes.ToArray();
    }


    protected override void RecalculateEscapeSpline(bool isCatchup, bool isFlyDown)
    {
        if (actor == null || playerAirplane == null)
        {
            return;
        }

        if (escapeSpline != null)
        {
            // The old spline object is removed before a new one takes its place.
            UnityEngine.Object.Destroy(escapeSpline.gameObject);
        }

        Vector3 playerAirplanePos = playerAirplane.transform.position;
        Vector3 actorPos = actor.transform.position;

        // Create spline points
        List<Vector3> escapePoints = new List<Vector3>();

        if (isFlyDown) // From head to tail
        {
            Vector3 startPointOut;
            Vector3 startPointCenter;
            Vector3 startPointIn;

            startPointOut = playerAirplanePos;
            // Fly-down anchors on the move target's position.
            startPointOut = moveToTarget.transform.position;


            // The entry point lands 4/3 of escapeOffset.z behind and escapeOffset.y higher. With z
            // = 9 that is 12 back, and each point is shifted another 3 back.
            startPointIn = startPointOut - new Vector3(0f, 0f, escapeOffset.z);
            startPointIn -= new Vector3(0f, 0f, escapeOffset.z / 3f);
            startPointIn.y += escapeOffset.y;
            startPointCenter = (startPointIn + startPointOut) / 2f;
            startPointCenter.y = startPointOut.y;

            Vector3 rnd = new Vector3(UnityEngine.Random.Range(-1f, 1f) * 2f, 0f, 0f);
            Vector3 back = new Vector3(0f, 0f, escapeOffset.z / 3f); ;

            escapePoints.Add(startPointIn + rnd - back);
            escapePoints.Add(startPointCenter - back);
            escapePoints.Add(startPointOut - back);
            escapePoints.Add(startPointOut);
        }
        else if (isCatchup) // From tail to head
        {
            Vector3 startPointIn;
            Vector3 startPointCenter;
            Vector3 startPointOut;

            startPointIn = new Vector3(playerAirplanePos.x, playerAirplanePos.y, playerAirplanePos.z);
            startPointOut = playerAirplanePos;
            startPointOut.y += escapeOffset.y;
            startPointOut.z += escapeOffset.z;
            startPointCenter = (startPointIn + startPointOut) / 2f;
            startPointCenter.y = startPointIn.y;


            // Picks a side at random, ±2 on x.
            Vector3 centerOffset = new Vector3(UnityEngine.Random.Range(0f, 1f) > 0.5f ? 2f : -2f, 0f, 0f);
            Vector3 fwOffset = new Vector3(0f, 0f, escapeOffset.z / 5f);

            escapePoints.Add(startPointIn + centerOffset);
            escapePoints.Add(startPointIn + centerOffset + fwOffset);
            escapePoints.Add(startPointCenter + fwOffset);
            escapePoints.Add(startPointOut + fwOffset);
        }
        else // From head to tail
        {
            Vector3 startPointIn;
            Vector3 startPointCenter;
            Vector3 startPointOut;

            // The default case starts at the actor and pushes the middle points 3 units forward.
            startPointIn = new Vector3(actorPos.x, actorPos.y, actorPos.z);
            float fwOffset = 3f;
            Vector3 centerOffset = new Vector3(actorPos.x, actorPos.y, actorPos.z + fwOffset);
            startPointOut = playerAirplanePos;
            startPointOut.y += escapeOffset.y;
            startPointOut.z += escapeOffset.z + fwOffset;
            startPointCenter = (startPointIn + startPointOut) / 2f;
            startPointCenter.y = startPointIn.y;
            startPointCenter.z += fwOffset;


            escapePoints.Add(startPointIn);
            escapePoints.Add(centerOffset);
            escapePoints.Add(startPointCenter);
            escapePoints.Add(startPointOut);
        }

        // The four points, in order, define the new spline using the inherited splineMode.
        escapeSpline = SplineHelper.CreateSpline(escapePoints.ToArray(),
            splineMode,null);


    }


    protected override Vector3 MoveActorOverPath(Spline spline, float lerpT)
    {
        if (actor != null && spline != null)
        {
			Vector3 posOnSpline = spline.GetPositionOnSpline(lerpT);
            actor.transform.position = posOnSpline;
            // Yaw sways ±15° and roll ±25° as functions of lerpT alone, so the same t always gives
            // the same pose.
            actor.transform.rotation = Quaternion.Euler(0, Mathf.Sin(lerpT * 15f) * 15f, Mathf.Sin(lerpT * 50) * 25);
			return posOnSpline;

		}
		// Vector3.zero is returned when the actor or spline is missing.
		return Vector3.zero;
    }



}
