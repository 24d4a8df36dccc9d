/*
 * Holds the ordered list of mission descriptors and is loaded from a prefab on first access to
 * Instance, which keeps it across scene loads. Lookups find a descriptor by mission type. The list
 * order is the mission sequence: the next, previous and last-of-city queries all work on positions
 * in that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionLibrary : MonoBehaviour
{

    public Sprite defaultFxMarker;

    //-------------------------------------------------
    // Singleton
	//-------------------------------------------------

	private static MissionLibrary _instance;
    public static MissionLibrary Instance
    {
        get
        {
            if (_instance == null)
            {
                // If the prefab is missing, null is returned and the load is tried again on every
                // access.
                GameObject prefab = (GameObject)Resources.Load("Missions/r_MissionLibrary");
                if (prefab == null)
                {
                    Jets.LogError("Missions/r_MissionLibrary not found!");
                    return null;
                }

                GameObject clone = (GameObject)Instantiate(prefab);
                DontDestroyOnLoad(clone);
                _instance = clone.GetComponent<MissionLibrary>();
            }
            return _instance;
        }
    }    

	//-------------------------------------------------
    // Types and fields
	//-------------------------------------------------

    [HideInInspector]
    [SerializeField]
    public List<MissionDescriptor> descriptors;


    public List<MissionAllInOneInfo> MissionAllInOneInfo;

	//-------------------------------------------------
    // Public
	//-------------------------------------------------
    public MissionDescriptor GetDescriptor(MissionType missionType)
    {
        if (descriptors == null)
        {
            return null;
        }

        // Returns the first descriptor with a matching type, or null if none matches.
        return descriptors.Find(item => item.type == missionType);
    }

    public MissionType GetNextUnlockMission(MissionType type)
    {
         if (descriptors == null)
        {
            return MissionType.undefined;
        }

        int index = descriptors.FindIndex(item => item.type == type);

        // Undefined for an unknown type or the final entry, e.g. with 4 descriptors the one at
        // index 3 has no next mission.
        if(index == -1 || index == descriptors.Count -1)
        {
            return MissionType.undefined;
        }

        return descriptors[index+1].type;
    }
    public MissionType GetPreviousMission(MissionType type)
    {
        if (descriptors == null)
        {
            return MissionType.undefined;
        }

        int index = descriptors.FindIndex(item => item.type == type);

        // Index 0 has no predecessor and an unknown type gives -1, so both return undefined.
        if(index <= 0 || index == descriptors.Count)
        {
            return MissionType.undefined;
        }

        return descriptors[index-1].type;
    }

    public bool IsLastMissionOfCity(MissionType type)
    {
        // An unknown type gives -1, so the result is false except on an empty list, where -1
        // equals Count - 1.
        int index = descriptors.FindIndex(item => item.type == type);

        return index == descriptors.Count -1;
    }

}
