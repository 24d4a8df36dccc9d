/*
 * Runs missions scored by a world event on one kind of object, such as shooting down a type of
 * target. Each primary event raises the score, updates the score display, removes the object's
 * marker, feeds the incentives combo and drops the object's blob. Enabled objects of the primary
 * type are queued for HUD markers and grouped by z into combo blobs; disabled ones leave the queue
 * and their blob. Each gameplay update requests markers for queued objects near the camera. It
 * then updates blob z positions and resets the combo when the player passes a blob.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldEventMissionHandler : BaseMissionHandler
{
    private bool debugMode = false;
    //Markers
    protected float markerClippingRange = 30f;
    protected List<Transform> pendingForMarkers = new List<Transform>();

    /// <summary>
    /// Objects enabled within 30 z-units ahead of the current blob's start join that blob; zero or
    /// less puts each object in its own blob.
    /// </summary>
    protected float blobRange = 30f;
    protected WorldEventType primaryEventTrigger;
    protected WorldEventObjectType primaryObjectTrigger;

    /// <summary>
    /// When true, objects are stored in blinkObjects instead of blinking at once.
    /// </summary>
    protected bool requiresBoosterForBlink = false;

    private List<MissionComboBlob> comboBlobs = new List<MissionComboBlob>();
    private Dictionary<GameObject, bool> blinkObjects = new Dictionary<GameObject, bool>();    //the bool is if the object has been blinked already
    /// <summary>
    /// Zero means no blob has started yet, so a blob begun exactly at the origin also counts as
    /// none.
    /// </summary>
    private Vector3 currentSlicePos = Vector3.zero;
    private MissionComboBlob currentBlob;

    protected int score;

    private Camera cam;

    public override void Initialize(MissionController parent, bool playIntro)
    {
        base.Initialize(parent, playIntro);

        cam = Camera.main;
    }

    protected override void InitializeGameplayStart()
    {
    }

    public override void NotifyMissionEvent(WorldEventType type, object sender, object customParam = null)
    {
        base.NotifyMissionEvent(type, sender, customParam);

        if (type == primaryEventTrigger)
        {
            score++;
            gameSessionDataController.missionScoreHandler.SetMissionScore(score, true);
            // The sender must be a GameObject; otherwise the next line throws on the null
            // reference.
            var damageGo = sender as GameObject;
            RequestUIScoreFX(damageGo.transform.position);
            guiState.hud.missionRelatedUIHandler.RemoveMarker(damageGo);
            if(incentivesHandler != null)
            {
                incentivesHandler.AddComboScore(1);
                // Passing true makes the popup appear only at combo intervals.
                incentivesHandler.ShowMissionPopup(descriptor.hudIcon,true);
            }
            AudioManager.Instance.PlayScoreIncreasedAudio();
            //Removing this from mission relates blob
            RemoveBlobByChild((sender as GameObject).transform);
        }
        else if (type == WorldEventType.worldObjectEnabled) //comes from object pooling notfies when it next object in pool is activated (object enabled on look position)
        {
            if (GetWorldEventObjectType(customParam) == primaryObjectTrigger)  //trigger blink marker for missions such as shoot down all f16s
            {
                var go = sender as GameObject;
                Transform objTransform = go.transform;

                if (!pendingForMarkers.Contains(objTransform))
                {
                    pendingForMarkers.Add(objTransform);
                }

                // Example with blob start z 100 and range 30: an object at z 120 joins the blob,
                // one at z 135 starts a new one.
                if (currentSlicePos == Vector3.zero || CheckForActor(go) || blobRange <= 0)
                {
                    CreateBlobAndAdd(go.transform);
                }
                else
                {
                    float zPos = objTransform.position.z;
                    // The current blob may already be gone from the list, in which case a new one
                    // is started.
                    if (zPos < currentSlicePos.z + blobRange && comboBlobs.Contains(currentBlob))
                    {
                        currentBlob.missionObject.Add((sender as GameObject).transform);
                        // The blob's z follows its farthest member.
                        currentBlob.zPos = Mathf.Max(currentBlob.zPos,zPos);
                    }
                    else
                    {
                        CreateBlobAndAdd(go.transform);
                    }
                }
            }
        }   
        else if(type == WorldEventType.worldObjectDisabled)
        {   
            if(GetWorldEventObjectType(customParam) == primaryObjectTrigger)    //In the case that a mission object like a enemy is shot down before its even in viewport 
            {
                var go = (GameObject)sender;
                guiState.hud.missionRelatedUIHandler.RemoveMarker(go);

                var objTransform = go.transform;
                //This only gets triggered in case the object was not notfied that is active and already added to the pending list
                if (pendingForMarkers.Contains(objTransform))
                {
                    pendingForMarkers.Remove(objTransform);
                }

                // Takes out only the object; an emptied blob keeps its last z and is removed,
                // resetting the combo, when the player passes it.
                RemoveFromBlob(objTransform);
            }
        }
    }

    private bool CheckForActor(GameObject go)
    {
        if(go == null)
        {
            return false;
        }

        ResourcePropInfo rpInfo = go.GetComponentInParent<ResourcePropInfo>();  //we gotta use in parent, since we ise ObjectInstancePool

        if(rpInfo == null)
        {
            return false;
        }

        // Any actor classification other than undefined counts, which forces a new blob.
        return !(rpInfo.actorType == ActorClassification.undefined);
    }

    private void CreateBlobAndAdd(Transform transform)
    {
        currentSlicePos = transform.position;

        var blob = new MissionComboBlob();

        blob.zPos = currentSlicePos.z;
        blob.missionObject.Add(transform);

        comboBlobs.Add(blob);

        currentBlob = blob;
    }

      private void RemoveFromBlob(Transform trans)
    {
        if (trans == null)
        {
            return;
        }

        foreach (var blob in comboBlobs)
        {
            if (blob.missionObject.Contains(trans))
            {
                blob.missionObject.Remove(trans);
                break;
            }
        }
    }

    private void RemoveBlobByChild(Transform trans)
    {
        int i = comboBlobs.Count;
        // Searches from the end and removes only the first matching blob.
        while (--i > -1)
        {
            if (comboBlobs[i].missionObject.Contains(trans))
            {
                comboBlobs.RemoveAt(i);
                break;
            }
        }
    }

    private WorldEventObjectType GetWorldEventObjectType(object customParam)
    {
        if (customParam != null)
        {
            if (customParam is WorldEventObjectType)
            {
                return (WorldEventObjectType)(int)customParam;
            }
        }

        // A null param or one of any other type counts as undefined, so it never matches the
        // primary object type unless that is undefined too.
        return WorldEventObjectType.undefined;
    }

    //--------------------------------------------------------------------
    //  Gameplay
    //--------------------------------------------------------------------
    protected override void UpdateMissionGameplay(float globalGameTime, float deltaGameTime)
    {

        //If there are pending objects check for pending -> RequestMarker()
        if (cam == null || pendingForMarkers == null)
        {
            return;
        }

        Vector3 camPos = cam.transform.position;

        int i = pendingForMarkers.Count;

        // Iterates backwards so RemoveAt does not skip entries.
        while (--i > -1)
        {
            Transform pending = pendingForMarkers[i];

            if(pending == null)
            {
                pendingForMarkers.RemoveAt(i);
            }
            else if(Mathf.Abs(pending.position.z - camPos.z) <  markerClippingRange)    //spawn icon only within that range
            {
                guiState.hud.missionRelatedUIHandler.RequestMarker(pending.gameObject,new Vector3(0,2), missionType);

                if(!requiresBoosterForBlink)
                {
                    SetBlinkMaterial(pending.gameObject);
                }
                else if(!blinkObjects.ContainsKey(pending.gameObject))
                {
                    blinkObjects.Add(pending.gameObject, false);
                }
                
                // Each object gets its marker request once and then leaves the queue.
                pendingForMarkers.RemoveAt(i);
            }
        }

        CheckComboBlobs();
    }

    private void CheckComboBlobs()
    {
        if (playerAirplane == null)
        {
            return;
        }

        int i = comboBlobs.Count;

        while (--i > -1)
        {
            var blob = comboBlobs[i];

            // With several members the blob's z only grows toward the farthest member; destroyed
            // members are skipped.
            if (blob.missionObject.Count > 1)     //update Trans to prev one in the list if it has more
            {
                foreach (var t in blob.missionObject)
                {
                    if (t == null)
                    {
                        continue;
                    }

                    blob.zPos = Mathf.Max(blob.zPos,t.position.z);
                }
            }
            else if(blob.missionObject.Count == 1)  //transform to prev one
            {
                var trans = blob.missionObject[0];

                if(trans != null)
                {
                    // With one member the z tracks that object exactly, even if it moves back.
                    blob.zPos = trans.position.z;
                }
                else    //as we only have 1 and it gets destroyed we remove the blob (so we can reset it)
                {
                    comboBlobs.RemoveAt(i);
                    continue;
                }
            }
                
            //if the blob has passed then remove it and reset combo chain
            if (blob.zPos < playerAirplane.position.z)
            {
                comboBlobs.Remove(blob);
                incentivesHandler.ResetComboScore();
            }
        }
    }


    //CLASSES

    public class MissionComboBlob
    {
        public float zPos = 0;
        public List<Transform> missionObject = new List<Transform>();
    }
}
