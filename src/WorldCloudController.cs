/*
 * Keeps a fixed set of clouds moving past the camera while the mission is in the gameplay state.
 * On the first such update it loads three cloud prefabs and spawns clouds along z from the camera
 * out to the viewing distance, recording each spawn position. Each later update moves clouds along
 * z and holds x at the spawn x and y at the spawn y plus the camera height. Any cloud that falls
 * behind the camera is moved to the far edge of view, so clouds are reused rather than created
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldCloudController : BaseController, IGameTimeListener
{
    // Movement settings
    private float movementSpeed = .9f;
    private float minYOffset = 0;
    private float minXOffset = -25;
    private float maxXOffset = 25;
    private float maxYOffset = 10;
    
    // Spawn settings
    private float spawnHeight = 25;
    /// <summary>
    /// Set to chunk viewing distance plus 20; clouds moved forward reappear this far ahead of the
    /// camera.
    /// </summary>
    private float viewingDistance;
    private float viewDistOffset = 20;
    /// <summary>
    /// Clouds more than 5 units behind the camera's z are moved forward.
    /// </summary>
    private float clippingDistOffset = 5;
    /// <summary>
    /// Z spacing at spawn; with a maximum distance of 100, clouds sit at 0, 3, ..., 99, which makes
    /// 34.
    /// </summary>
    private int distanceBetweenClouds = 3;
    
    // Cloud prefabs
    private GameObject[] cloudResources;
    
    // Containers and references
    private List<Transform> clouds = new List<Transform>();
    private List<Vector3> spawnPositions = new List<Vector3>();
    private Transform cloudContainer;
    private Transform camTransform;
    private bool isInitialized;
    
    private AirplaneMotionHandler motionHandler;
    private MissionController missionController;
    
    public void Initialize()
    {
        missionController = GameplayAccesPoint.Instance.missionController;
        viewingDistance = GlobalGameplaySettings.Values.World.ChunkViewingDistance + viewDistOffset;

        GameObject container = new GameObject("CloudContainer");
        cloudContainer = container.transform;

        if (Camera.main != null)
        {
            camTransform = Camera.main.transform;
        }

        LoadCloudPrefabs();
        // Needs camTransform set above, since spawn z is measured from the camera.
        GenerateInitialClouds();
        isInitialized = true;
    }
    
    private void LoadCloudPrefabs()
    {
        cloudResources = new[]
        {
            (GameObject) Resources.Load("Clouds/r_Cloud1"),
            (GameObject) Resources.Load("Clouds/r_Cloud2"),
            (GameObject) Resources.Load("Clouds/r_Cloud3")
        };
    }

    private void GenerateInitialClouds()
    {
        float distance = 0;
        float maxDist = GlobalGameplaySettings.Values.World.ChunkViewingDistance + viewDistOffset;
    
        while (distance < maxDist)
        {
            Vector3 spawnPos = new Vector3(Random.Range(minXOffset, maxXOffset), 
                Random.Range(spawnHeight + minYOffset, spawnHeight + maxYOffset), 
                camTransform.position.z + distance);
            // With integer arguments the upper bound is exclusive, so the yaw runs from -180 to
            // 179.
            Vector3 spawnRot = new Vector3(0, Random.Range(-180, 180), 0);
            GameObject prefab = cloudResources[Random.Range(0, cloudResources.Length)];

            GameObject cloudInstance = Instantiate(prefab, spawnPos, Quaternion.Euler(spawnRot)) as GameObject;
            cloudInstance.transform.parent = cloudContainer;

            WorldSpawnHelper.ApplyMeshBoundsEnlargement(cloudInstance, new Vector3(5, 5, 5));
            distance += distanceBetweenClouds;
        
            clouds.Add(cloudInstance.transform);
            // Kept aligned by index with clouds; UpdateGameTime pairs the two lists by index.
            spawnPositions.Add(cloudInstance.transform.position);
        }
    }
    
    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime)
    {
        // No movement and no initialization happen until the mission is in gameplay.
        if (missionController.GetCurrentMissionState() != MissionFlowState.gameplay)
        {
            return;
        }

        if (!isInitialized)
        {
            Initialize();
        }
        
        // Clouds move in z by 0.9 times the forward velocity per unit of game time.
        float zTranslation = GlobalGameplaySettings.Values.AirplaneMovement.forwardVelocity 
            * deltaGameTime 
            * movementSpeed;

        float cameraZpos = camTransform.position.z;
        float viewZBounds = cameraZpos + viewingDistance;
        float clippingZBounds = cameraZpos - clippingDistOffset;

        for (int i = 0; i < clouds.Count; i++)
        {
            Transform cloudTransform = clouds[i];
            Vector3 originalPosition = spawnPositions[i];

            Vector3 finalPosition = new Vector3(
                originalPosition.x, 
                originalPosition.y + camTransform.position.y, 
                cloudTransform.position.z + zTranslation);
            
            if (finalPosition.z < clippingZBounds)
            {
                // Moved clouds keep their x and y and reappear at camera z plus viewingDistance.
                finalPosition.z = viewZBounds;
            }

            cloudTransform.position = finalPosition;
            // Scale is forced back to one on every update.
            cloudTransform.localScale = Vector3.one;
        }
    }
}
