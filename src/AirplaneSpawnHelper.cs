/*
 * Chooses where the airplane spawns. GetSpawnLocation scans the child transforms of every object
 * tagged PlayerSpawnpoints and keeps the one nearest the grid center on the side that
 * spawnInFuture selects. If no point is on that side, it returns the grid center snapped to the
 * airplane lane.
 */
using UnityEngine;

public class AirplaneSpawnHelper
{
    public static Vector3 GetSpawnLocation(Vector3 worldGridCenter, bool spawnInFuture = false)
    {
        GameObject[] spawnGameObjects = GameObject.FindGameObjectsWithTag("PlayerSpawnpoints");

        int lenGameObjects = spawnGameObjects.Length;

        float smallestDist = float.MaxValue;
        // This fallback is returned only when no spawn point passes the side check.
        Vector3 spawnLocation = WorldSpawnHelper.SnapToAirplaneLane(worldGridCenter);

        // Both loops run from the last index down to 0, and the strict less-than keeps the first
        // match found. Among points at equal distance, the one latest in the arrays wins.
        while (--lenGameObjects > -1)
        {
            Transform[] spawnpoints = spawnGameObjects[lenGameObjects].transform.GetChildren();
            int lenSPs = spawnpoints.Length;
            while (--lenSPs >= 0)
            {
                Vector3 position = spawnpoints[lenSPs].position;
                // This is the full 3D distance, so lateral offset counts as well as z.
                float distance = Vector3.Distance(position, worldGridCenter);

                // Future spawns take only points strictly ahead in z. Otherwise only points at or
                // behind the center are taken. With the center at z=100, a point at z=90 that is
                // 10 away and a point at z=120 that is 20 away give z=90 by default and z=120 when
                // spawnInFuture is set.
                if(spawnInFuture && position.z > worldGridCenter.z)
                {
                    if (distance < smallestDist)
                    {
                        smallestDist = distance;
                        spawnLocation = position;
                    }
                }
                else if(!spawnInFuture && position.z <= worldGridCenter.z)
                {
                    if (distance < smallestDist)
                    {
                        smallestDist = distance;
                        spawnLocation = position;
                    }
                }
            }
        }
        return spawnLocation;
    }

    private static Vector3 CheckGridPositions(Vector3 worldGridCenter, Spline closestSpline)
    {
        Vector3 spawnLocation = Vector3.zero;
        float closestDistance = float.MaxValue;

        //check top-right
        CheckGridPosition(+1, -1, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);
        
        //check top-left
        CheckGridPosition(-1, -1, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check bottom-right
        CheckGridPosition(+1, +1, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check bottom-left
        CheckGridPosition(-1, +1, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check right
        CheckGridPosition(+1, 0, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check left
        CheckGridPosition(-1, 0, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check top
        CheckGridPosition(0, -1, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check bottom
        CheckGridPosition(0, +1, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);

        //check center
        CheckGridPosition(0, 0, worldGridCenter, closestSpline, ref spawnLocation, ref closestDistance);
        
        return spawnLocation;
    }

    private static void CheckGridPosition(int xOffSet, int yOffset, Vector3 worldGridCenter, Spline closestSpline, ref Vector3 spawnLocation, ref float closestDistance)
    {
        int unitSize = GlobalGameplaySettings.Values.World.UnitSize;
        float x = worldGridCenter.x + xOffSet * unitSize;
        float y = worldGridCenter.y + yOffset * unitSize + unitSize / 2;

        Vector3 position = new Vector3(x, y, worldGridCenter.z);

        Vector3 positionOnSpline = GetPositionOnSpline(position, closestSpline);

        bool canFlySafelyForward = CheckGridLittleForward(position, closestSpline);

        float distanceToSpline = Vector3.Distance(position, positionOnSpline);

        DebugHelper.DrawBounds(new Bounds(position, new Vector3(1, 1, 1)), Color.blue);

        if (canFlySafelyForward && distanceToSpline < closestDistance)
        {
            closestDistance = distanceToSpline;
            spawnLocation = position;
        }
    }

    private static bool CheckGridLittleForward(Vector3 positionOnSpline, Spline closestSpline)
    {
        positionOnSpline.z += 1;
        Vector3 positionOnSplinePlus = GetPositionOnSpline(positionOnSpline, closestSpline);

        DebugHelper.DrawBounds(new Bounds(positionOnSplinePlus, new Vector3(1, 1, 1)), Color.red);

        if (positionOnSpline.x == positionOnSplinePlus.x && positionOnSpline.y == positionOnSplinePlus.y)
        {
            return true;
        }

        return false;
    }

    private static Vector3 GetPositionOnSpline(Vector3 position, Spline spline)
    {
        float positionOnSpline = spline.GetClosestPointParam(position, 1);
        return spline.GetPositionOnSpline(positionOnSpline);
    }

}
