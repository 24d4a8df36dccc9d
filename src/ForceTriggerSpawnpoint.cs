/*
 * Level-editor spawnpoint for a force-trigger effect. Outside play mode, DrawToolbarSceneVisuals
 * draws a marker and a handle cube, and from the handle's offset it derives and serialises
 * forceDistance. At play time, Start snaps the rotation and sets the viewing range. OnRangeEnter
 * fetches the pooled object named by key, attaches and rotates it, and gives it the collider
 * length, force and isNegative flag; OnRangeExit resets that object and returns it to the pool.
 */
using UnityEngine;

public class ForceTriggerSpawnpoint : BaseCustomSpawnpoint, IJetsToolbarVisualizer
{
	public string ForceDirection
    {
        set
        {
            forceDirection = value;
        }
        get
        {
            return forceDirection;
        }
    }
    [HideInInspector]
    [SerializeField]
    string forceDirection;

    public string Key
    {
        set
        {
            key = value;
        }
        get
        {
            return key;
        }
    }
    [HideInInspector]
    [SerializeField]
    string key;

	/// <summary>
	/// True when key contains "Water"; it is passed to the fetched object's FX components and makes
	/// the editor visuals red instead of green.
	/// </summary>
	bool isNegative = false;
	
	/// <summary>
	/// The pooled object currently attached; it stays null while out of range or when fetching
	/// failed.
	/// </summary>
	Transform myObject;
    public Vector2 PositionHandle
    {
        set
        {
            positionHandle = value;
        }
        get
        {
            return positionHandle;
        }
    }
    [HideInInspector]
    [SerializeField]
    Vector2 positionHandle;

    public int ColliderLenght
    {
        get
        { return colliderLenght; }
        set
        { colliderLenght = value; }
    }
    [HideInInspector]
    [SerializeField]
    int colliderLenght = 2;

	public bool GizmoState { get; set; }
	Transform tmpVisual;
	Vector3 tmpVisPos;
	Quaternion tmpVisRot;
    /// <summary>
    /// Serialised so the handle and collider-length defaults are applied only on the first editor
    /// draw of a new spawnpoint.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    bool firstTime = true;

	Quaternion rot;

    /// <summary>
    /// Written only by HandlePositionHandle in the editor and serialised; at play time it is only
    /// read, as the fetched effect's Force.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    int forceDistance;

    void Start()
    {
        range = GlobalGameplaySettings.Values.World.CustomViewingDistance;

        UpdateSnapPoint();
        UpdateSnapRotation();

        if (key.Contains("Water"))
            isNegative = true;
        else
            isNegative = false;
    }

    public override void OnRangeEnter(ObjectPool miscPool)
    {
        // With no key or pool nothing is spawned, and myObject stays null, so OnRangeExit stores
        // nothing.
        if (string.IsNullOrEmpty(key) || miscPool == null)
            return;

        

        // Each Euler angle is snapped to a multiple of 90 degrees before it is applied to the
        // fetched object.
        rot = Quaternion.Euler(WorldSpawnHelper.SnapToDegrees(transform.eulerAngles, 90));

        if (forceDirection == "RightToLeft" && key.Contains("Sideways"))
        {
            // Right-to-left sideways effects get a 180-degree roll, which flips them; x and y keep
            // their snapped values.
            rot = Quaternion.Euler(new Vector3(rot.eulerAngles.x, rot.eulerAngles.y, 180));
        }

        GameObject obj = miscPool.FetchByKey(key, true);

        if (obj != null)
        {
            myObject = obj.transform;

            // Zeroing localPosition after parenting puts the object exactly on the spawnpoint, and
            // rotation is set in world space so the parent's rotation is not added on top.
            myObject.parent = transform;
            myObject.localPosition = Vector3.zero;
            myObject.rotation = rot;

            // Both values come from the serialised editor fields.
            myObject.GetComponent<ForceTriggerFX>().ColliderLenght = colliderLenght;
            myObject.GetComponent<ForceTriggerFX>().Force = forceDistance;

            WorldSpawnHelper.InitFXComponents(myObject.gameObject, SpawnpointLocation.Type.custom, isNegative);
        }

        else
            Jets.LogWarning("SpawnDirectionalProps error: Object could not be fetched! " + key, gameObject);
    }

	public override void OnRangeExit(ObjectPool miscPool) 
    {
        if (myObject != null && miscPool != null)
        {
            // Unparented and reset before storing, so a reused object no longer follows this
            // spawnpoint.
            myObject.parent = null;
            WorldSpawnHelper.ResetFXComponents(myObject.gameObject);

            miscPool.Store(myObject.gameObject);
        }

        myObject = null;
    }

    public void DrawToolbarSceneVisuals()
	{
        if (Application.isPlaying)
        {
            return;
        }

        if(firstTime)
        {
            positionHandle = new Vector2(0, 5);
            colliderLenght = 2;
            firstTime = false;
        }

        if (key.Contains("Water"))
            isNegative = true;
        else
            isNegative = false;

        //Color
        Color positivityColor;

        if (isNegative)
            positivityColor = new Color(1, 0, 0, 1);
        else
            positivityColor = new Color(0, 1, 0, 1);
		
		// A missing key or the literal "None" draws a red warning instead of the marker and
		// handle.
		if(string.IsNullOrEmpty(key) || key == "None")
		{
			DebugHelper.DrawExclamation(transform.position, Color.red, 2.0f, gameObject);
            return;
		}
		
		Vector3 objPos = transform.position;

        Quaternion objRot = Quaternion.Euler(WorldSpawnHelper.SnapToDegrees(transform.eulerAngles, 90));

        DebugHelper.DrawSphere(objPos, objRot, 0.5f, positivityColor, true, gameObject, 2.0f);

        HandlePositionHandle(objPos, objRot, positivityColor);

	}

    void HandlePositionHandle(Vector3 objPos, Quaternion objRot, Color positivityColor)
    {
        // Clamps the handle offset to ±20 horizontally and ±5 vertically; the cast back to Vector2
        // drops the z of 0.
        positionHandle = (Vector2)new Vector3(Mathf.Clamp(positionHandle.x, -20, 20), Mathf.Clamp(positionHandle.y, -5, 5), 0);
        // The handle is an x/y offset from the object, so this sum has a z of 0 until it is set
        // below.
        Vector3 handlePoint = positionHandle + (Vector2)objPos;

        // Sideways keys snap the handle to the grid on the object's height, and Up or Down keys
        // snap it on the object's x; any other key leaves it unsnapped.
        if (key.Contains("Sideways"))
        {
            handlePoint = WorldSpawnHelper.SnapToGrid(handlePoint);
            handlePoint.y = objPos.y;
        }

        else if (key.Contains("Up") || key.Contains("Down"))
        {
            handlePoint = WorldSpawnHelper.SnapToGrid(handlePoint);
            handlePoint.x = objPos.x;
        }

        handlePoint.z = objPos.z;
        
        DebugHelper.DrawCube(handlePoint, objRot, new Vector3(0.5f, 0.5f, 0.5f), positivityColor, gameObject, 2.0f);

        if (key.Contains("Sideways"))
        {
            // Half the horizontal gap, truncated: a snapped handle 7 units from the object gives
            // (int)7 / 2 = 3.
            forceDistance = (int)Mathf.Abs(Vector3.Distance(new Vector3(objPos.x, 0, 0), new Vector3(handlePoint.x, 0, 0))) / 2;
        }
        else if (key.Contains("Up") || key.Contains("Down"))
        {
            forceDistance = (int)Mathf.Abs(Vector3.Distance(new Vector3(0, objPos.y, 0), new Vector3(0, handlePoint.y, 0))) / 2;
        }
        else
        {
            // Keys that are neither sideways nor vertical always get a force of 2.
            forceDistance = 2;
        }
    }


	public void Dispose()
	{
		RemoveTmpVisual();
	}
	
	private void UpdateSnapPoint() 
    {
		Vector3 pos = transform.position;
		// A snapped position that differs is overwritten with the original x, y and z before it is
		// assigned.
		Vector3 snap = WorldSpawnHelper.SnapToAirplaneLane(pos, 1);
		
		if (snap != pos) 
        {
			snap.x = pos.x;
			snap.y = pos.y;
			snap.z = pos.z;
			transform.position = snap;
		}
	}
	
	private void UpdateSnapRotation() 
    {
		// Snaps local angles to 90-degree steps and forces the roll to 0; the transform is written
		// only when something changed.
		Vector3 euler = transform.localEulerAngles;
		Vector3 snap = WorldSpawnHelper.SnapToDegrees(euler,90f);
        snap.z = 0;
        if (snap != euler)
        {
            transform.localEulerAngles = snap;
        }
	}
	
	private void RemoveTmpVisual() 
    {
		if (tmpVisual != null) 
        {
			DestroyImmediate(tmpVisual.gameObject);
		}
		
		tmpVisual = null;
		tmpVisPos = Vector3.zero;
		tmpVisRot = Quaternion.identity;
	}
	
}
