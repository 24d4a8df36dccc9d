/*
 * Drives two kinds of HUD markers under a HUDGuiState's rect. Follow markers track world objects
 * and are keyed by the target's instance id. Score effects fly from a world position to the
 * mission icon while scaling. Both come from the same prefab, with a sprite chosen by mission
 * type. SetParent has to be called first, since the other methods read the parent's rect, icon or
 * labels. UpdateMarkerPositions and UpdateUIScoreFXPositions move their markers once per call and
 * destroy finished or orphaned ones.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionRelatedUIHandler 
{
	public class Marker
	{
		public RectTransform marker;
		public Transform target;
		public Vector2 offset;

		public Marker(Transform target, RectTransform marker, Vector2 offset)
		{
			this.marker = marker;
			this.target = target;
			this.offset = offset;
		}
	}
	private HUDGuiState parent;

    /// <summary>
    /// Seconds a score effect takes to reach the mission icon.
    /// </summary>
    private float tweenDuration = 4.0f;

    public class TweenObject
    {
        public RectTransform marker;
        public Vector3 screenSpaceStartPos;
        public Vector3 screenSpaceEndPos;
        /// <summary>
        /// Progress from 0 to 1; the marker is destroyed once it reaches 1.
        /// </summary>
        public float lerpT;
        public float startScale = 1.0f;
        public float endScale = 1.0f;

        public TweenObject(RectTransform marker, Vector3 screenSpaceStartPos, Vector3 screenSpaceEndPos, float startScale = 1.0f, float endScale = 1.0f)
        {
            this.marker = marker;
            this.screenSpaceStartPos = screenSpaceStartPos;
            this.screenSpaceEndPos = screenSpaceEndPos;
            this.startScale = startScale;
            this.endScale = endScale;
        }
    }

	/// <summary>
	/// Keyed by the followed GameObject's instance id, so each target has at most one marker.
	/// </summary>
	private Dictionary<int, Marker> currentMarkers = new Dictionary<int, Marker>();

    private List<TweenObject> currentTweenObjects = new List<TweenObject>();

	public void SetParent (HUDGuiState parent) {
		this.parent = parent;
	}

    /// <summary>
    /// The start is the object's position converted into the parent rect; the end is the mission
    /// icon's position at request time and does not follow later icon moves.
    /// </summary>
    public void RequestUIScoreFX(Vector3 objPos, MissionType type, float startScale = 2.0f, float endScale = 1.0f)
    {
        Vector3 screenSpaceStartPos = UGuiHelper.WorldToRectTransformPos(parent.myRect, objPos);
        Vector3 screenSpaceEndPos = parent.missionIcon.rectTransform.position;

        RectTransform marker = CreateMarkerObject(type, true);
        TweenObject obj = new TweenObject(marker, screenSpaceStartPos, screenSpaceEndPos, startScale, endScale);
        currentTweenObjects.Add(obj);
    }

    public void UpdateUIScoreFXPositions()
    {

        if (currentTweenObjects == null || currentTweenObjects.Count == 0 || parent.myRect == null)
        {
            return;
        }

        // Walks backwards so that RemoveAt(i) does not shift entries not yet visited.
        int i = currentTweenObjects.Count;
        while(--i > -1)
        {
            TweenObject obj = currentTweenObjects[i];
            // Example: with deltaTime 0.02, lerpT grows by 0.005 per call, so the effect finishes
            // after 200 calls; Clamp01 makes the last value exactly 1, which the equality test
            // below relies on.
            obj.lerpT = Mathf.Clamp01(obj.lerpT + Time.deltaTime / tweenDuration);
            // The eased value, not the raw progress, drives both position and scale.
            float t = MathHelper.EaseOutQ(obj.lerpT, 0, 1, 1);

            float scale = Mathf.Lerp(obj.startScale, obj.endScale, t);
            obj.marker.position = Vector3.Lerp(obj.screenSpaceStartPos, obj.screenSpaceEndPos, t);
            obj.marker.localScale = new Vector3(scale, scale, scale);

            if (obj.lerpT == 1.0f)
            {
                GameObject.Destroy(obj.marker.gameObject);
                currentTweenObjects.RemoveAt(i);
            }
        }
    }


	public void RequestMarker(GameObject followTarget, Vector2 offset, MissionType missionType)
	{
		if (followTarget == null) {
			return;
		}
        RectTransform newMarker = CreateMarkerObject(missionType, false);

        Animation animation = newMarker.GetComponentInChildren<Animation>();
        if (animation != null) 
        {
            AnimationHelper.PlayFirstAvailableAnimation(animation, WrapMode.Loop);
        }

		// Dictionary.Add throws on a duplicate key, so a target that already has a marker must
		// have it removed first.
		currentMarkers.Add(followTarget.GetInstanceID(), new Marker(followTarget.transform, newMarker, offset));
	}

	/// <summary>
	/// Type undefined uses the default marker. Otherwise score effects get missionFXIcon and follow
	/// markers get pickupMarker.
	/// </summary>
	private RectTransform CreateMarkerObject(MissionType missionType, bool isTweenObj = false)
	{
		Sprite icon = null;
        if (missionType == MissionType.undefined)
        {
            icon = (Sprite)MissionLibrary.Instance.defaultFxMarker;
        }
        else if (isTweenObj)
        {
            icon = (Sprite)MissionLibrary.Instance.GetDescriptor(missionType).missionFXIcon;
        }
        else
        {
		    icon = (Sprite)MissionLibrary.Instance.GetDescriptor(missionType).pickupMarker;
        }
		// Instantiated at the origin and reparented with worldPositionStays true; the update
		// methods set the real position later.
		GameObject markerObj = (GameObject)GameObject.Instantiate(Resources.Load ("Missions/Markers/Prefabs/r_HudMarker"), Vector3.zero, Quaternion.identity);

		if (markerObj == null) {
			Jets.LogError ("'r_HudMarker' prefab could not be loaded!");
			return null;
		}

		RectTransform marker = markerObj.GetComponent<RectTransform>();
		marker.SetParent(parent.myRect, true);

		Image markerImage = markerObj.GetComponentInChildren<Image>();
		if (markerImage != null) 
		{
			markerImage.sprite = icon;
		}
        return marker;
	}

	public void RemoveMarker(int id)
	{
		if (currentMarkers.ContainsKey(id)) 
		{  
			GameObject.Destroy(currentMarkers[id].marker.gameObject);
			currentMarkers.Remove(id); 
		}
	}

	public void RemoveMarker(GameObject followTarget)
	{
		if (followTarget == null) {
			return;
		}
		int id = followTarget.GetInstanceID();
		if (currentMarkers.ContainsKey(id)) 
		{  
		  GameObject.Destroy(currentMarkers[id].marker.gameObject);
		  currentMarkers.Remove(id); 
		}
	}

	public void ClearMarkers()
	{
		foreach (KeyValuePair<int, Marker> entry in currentMarkers)
		{
			GameObject.Destroy(entry.Value.marker.gameObject); 
		}
		currentMarkers.Clear();
	}

	public void UpdateMarkerPositions()
	{
	
		if (currentMarkers == null || currentMarkers.Count == 0 || parent.myRect == null) {
			return;
		}

		Camera camera = Camera.main;
        if (camera == null) 
        {
            return;
        }

        Vector3 cameraOrigin = camera.transform.position;

        // Markers of destroyed targets are collected and removed after the loop, because removing
        // from the dictionary while enumerating it would throw.
        List<int> markersToRemove = new List<int>();
		foreach (KeyValuePair<int, Marker> entry in currentMarkers)
		{
			Marker currentMarker = entry.Value;
            if (currentMarker.target == null)
            {
                markersToRemove.Add(entry.Key);
                continue;
            }
            Vector3 markerPos = currentMarker.target.position;
            // Only targets with a greater z than the camera are placed; the others are moved to
            // twice the screen width, off the right edge.
            if (markerPos.z > cameraOrigin.z)
            {
                // Shrinks with distance: a target 250 units ahead with a far clip plane of 1000
                // gets scale 0.75, and one at or beyond the far clip gets 0.
                float scale = 1.0f - Mathf.Clamp01((markerPos.z - cameraOrigin.z) / camera.farClipPlane);
                // The 2D offset is added in world space with z 0, and the result goes through
                // WorldShaderHelper.CurveWorldPos before conversion into the parent rect.
                Vector3 rectTransformPos = UGuiHelper.WorldToRectTransformPos(parent.myRect, WorldShaderHelper.CurveWorldPos(camera, markerPos + (Vector3)currentMarker.offset));

                currentMarker.marker.localScale = new Vector3(scale, scale, scale);
                currentMarker.marker.position = rectTransformPos;
            }
            else
            {
                currentMarker.marker.position = new Vector3(Screen.width * 2, 0, 0);
            }
		}

        if (markersToRemove.Count > 0)
        {
            foreach (int markerId in markersToRemove)
            {
                RemoveMarker(markerId);
            }
        }
	}

	public void SetMissionIcon(Sprite iconSprite)
	{
        if (iconSprite != null) 
        {
            parent.missionIcon.sprite = iconSprite;
            parent.missionIcon.enabled = true;
        } 
        else 
        {
            parent.missionIcon.enabled = false;
        }
	}

    /// <summary>
    /// isPlayer selects the P1 label, otherwise the P2 label; a missing label is skipped.
    /// </summary>
    public void SetMissionScore(string score, bool isPlayer = true)
    {
        if (isPlayer) 
        {
            if (parent.p1MissionLabel != null) 
            {
                parent.p1MissionLabel.text = score;
            }
        }
        else
        { 
            if (parent.p2MissionLabel != null) 
            {
                parent.p2MissionLabel.text = score;
            }
        }
    }

	/// <summary>
	/// comboIsActive on the parent keeps each animation from replaying: rope in on the first score
	/// above 1, rope out on the first score below 2 after that.
	/// </summary>
	public void SetComboScore(int score)
	{
		//Nur zum P1CombStatus-Label, P2Comb ist freigehalten für Gegner-Combos!
		if (parent.p1ComboLabel != null) 
		{
			parent.p1ComboLabel.text = score.ToString ();
		}

		//Animation an-/ausschalten
		if (parent.hudAnimations != null && score > 1 && !parent.comboIsActive) 
		{
			parent.hudAnimations.Play("ComboRopeIn");
			parent.comboIsActive = true;
		}
		else if (parent.comboIsActive && score < 2) 
		{
			parent.hudAnimations.Play("ComboRopeOut");
			parent.comboIsActive = false;
		}
	}
}
