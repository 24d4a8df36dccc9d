using UnityEngine;

public class TriggerGameplayChange : MonoBehaviour, IJetsToolbarVisualizer
{
    [SerializeField]
    public WeatherType weatherType;

    JetsGameState controller = null;

    [SerializeField]
    public EnvironmentType cameraType = EnvironmentType.normalIndoor;

    [SerializeField]
    public ControlState controlType = ControlState.Swipe;

    void Awake()
    {
        // Both trigger types share this layer, which is how the ray in ShootCollisionBeam finds
        // overlapping zones.
        gameObject.layer = LayerMask.NameToLayer("ControllerTrigger");
        Collider collider = gameObject.GetComponent<Collider>();
        if(collider != null)
        {
            // The collider is forced to be a trigger so objects pass through and OnTriggerEnter
            // fires instead of collision events.
            collider.isTrigger = true;
        }
    }

    /// <summary>
    /// No filter is applied to what entered, so any collider reaching this trigger counts.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        //  if outside of shooting beam just do stuff.
        if( ShootCollisionBeam() == true )
        {
            //  hit something so return and skip giving this trigger gameplay information.
            return;
        }

        // The controller is looked up at each entry rather than cached, so it can appear after
        // this object's Awake.
        controller = GameplayAccesPoint.Instance.jetsGameState;
        if (controller != null)
        {
            controller.NotifyGamePlay(this);
        }
    }
    
//  ShootCollisionBeam casts a ray forward along the z axis from the front of this trigger and searches for
//  any other gameplay triggers on the same layer. If one is found
//  we drop changing the gameplay since this content is a trigger within another trigger.
    private bool ShootCollisionBeam()
    {
        bool hitTriggerInfo = false;

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        Transform mytrans = this.transform;

        Vector3 position = mytrans.position + boxCollider.center;
        Vector3 scale = mytrans.localScale + boxCollider.size;
        // The ray starts at the back face of the box (lowest z) and runs along +z. For example,
        // with a centre z of 10 and a combined scale.z of 4, the ray starts at z 8 and reaches z
        // 13.
        Vector3 corners = new Vector3( position.x, position.y, position.z - (scale.z / 2.0f));
        // The mask holds only this object's own layer, which Awake sets. That limits the ray to
        // other ControllerTrigger objects, and it is why Awake must keep setting the layer.
        int mask = 1 << gameObject.layer;
        float distance = 5.0f;

        RaycastHit[] hits = Physics.RaycastAll(corners, Vector3.forward, distance, mask);

        for (int i = 0; i < hits.Length; i++)
        {
            Collider collider = hits[i].collider;

            // The ray starts on this box's own surface, so it can report this box; that hit is
            // skipped here.
            if (collider != boxCollider)
            {
                var taggedHit = collider.GetComponent<TriggerGameplayChange>();
                if (null != taggedHit)
                {
                    // Any single other TriggerGameplayChange along the ray is enough, and its
                    // position among the hits does not matter.
                    hitTriggerInfo = true;;
                }
            }
        }

        return hitTriggerInfo;
    }

    #region Toolbar_Visualizer

    public bool GizmoState { get; set; }

    public void DrawToolbarSceneVisuals()
    {
        BoxCollider collider = gameObject.GetComponent<BoxCollider>();

        if (collider == null)
        {
            // The exclamation mark marks an object that has no BoxCollider to outline.
            DebugHelper.DrawExclamation(transform.position, Color.red);
        }
        else
        {
            DebugHelper.DrawCollider(collider, new Color(0.4f, 0.7f, 1f, 0.5f), gameObject);
        }
    }

    #endregion

    public void Dispose()
    {
    }
}


public class TriggerGridChange : MonoBehaviour, IJetsToolbarVisualizer
{
    JetsGameState controller = null;

    Vector3 snappedOffset;
    Transform mytrans;

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("ControllerTrigger");
        Collider collider = gameObject.GetComponent<Collider>();
        if (collider != null)
        {
            collider.isTrigger = true;
        }

        mytrans = this.transform;
        // The controller is read only once here. If it is null at Awake, every later entry is
        // ignored for this object's whole life.
        controller = GameplayAccesPoint.Instance.jetsGameState;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (controller == null)
        {
            return;
        }

        // The cell comes from this trigger's own position, not from whatever entered it. Every
        // entry into one trigger reports the same cell.
        snappedOffset = WorldSpawnHelper.SnapToGrid(mytrans.position, 1);
        // Rounding clears float drift from the snap, so for example 2.9999998 becomes 3. That way
        // the grid gets whole cell values.
        snappedOffset = new Vector3(Mathf.Round(snappedOffset.x), Mathf.Round(snappedOffset.y), Mathf.Round(snappedOffset.z));
        controller.NotifyGrid(snappedOffset);
    }

    #region Toolbar_Visualizer
    public bool GizmoState { get; set; }

    public void DrawToolbarSceneVisuals()
    {
        // The red box is drawn only while editing, not during play.
        if (Application.isPlaying)
        {
            return;
        }
        BoxCollider collider = gameObject.GetComponent<BoxCollider>();

        if (collider == null)
        {
            DebugHelper.DrawExclamation(transform.position, Color.red);
        }
        else
        {
            DebugHelper.DrawCollider(collider, new Color(1f, 0f, 0f, 0.5f), gameObject);
        }
    }

    #endregion
    public void Dispose()
    {
    }
}


/// <summary>
/// BubbleCollisionEvents bubbles up OnCollision? methods to handle who cares about collisions
/// OnCollision(Enter/Exit/Stay)
/// </summary>
public class BubbleCollisionEvents : MonoBehaviour
{
    //  If you want the messages to bubble all the way up then you want to set this
    //  number to less then 0. If you want to only send to the number of levels then
    //  you may change this value to the number of parents this child has.
    //  Childs parent would be 1 and ... etc etc.
    public int levels = -1;

    void OnCollisionEnter( Collision collision )
    {
        BubbleEvent("OnCollisionEnter", collision);
    }


    void OnCollisionStay( Collision collision )
    {
        BubbleEvent("OnCollisionStay", collision);
    }


    void OnCollisionExit( Collision collision )
    {
        BubbleEvent("OnCollisionExit", collision);
    }

    private void BubbleEvent( string methodName, Collision collision )
    {
        if( this.transform.parent == null )
        {
            return;
        }

        if ( levels < 0 )
        {
            // This starts at the parent's GameObject, so the message never reaches this object's
            // own handler again. It then climbs every ancestor.
            this.transform.parent.gameObject.SendMessageUpwards(methodName, collision, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            Transform parentTrans = this.transform.parent;
            int remainingLevels = levels;

            // With levels 0 nothing is sent. With levels 1 only the direct parent gets it, and
            // with levels 2 the parent and grandparent get it. The walk stops early at the root.
            while( --remainingLevels > -1 && parentTrans != null )
            {
                parentTrans.SendMessage(methodName, collision, SendMessageOptions.DontRequireReceiver);
                parentTrans = parentTrans.parent;
            }
        }
    }
}


/// <summary>
/// BubbleTriggerEvents bubbles up OnTrigger? methods to handle who cares about triggers
/// On Trigger(Enter/Stay/Exit)
/// </summary>
public class BubbleTriggerEvents : MonoBehaviour
{
    //  If you want the messages to bubble all the way up then you want to set this
    //  number to less then 0. If you want to only send to the number of levels then
    //  you may change this value to the number of parents this child has.
    //  Childs parent would be 1 and ... etc etc.
    public int levels = 1;

    void OnTriggerEnter(Collider collider)
    {
        BubbleEvent("OnTriggerEnter", collider);
    }


    void OnTriggerStay(Collider collider)
    {
        BubbleEvent("OnTriggerStay", collider);
    }


    void OnTriggerExit(Collider collider)
    {
        BubbleEvent("OnTriggerExit", collider);
    }

    private void BubbleEvent(string methodName, Collider collider)
    {
        if (this.transform.parent == null)
        {
            return;
        }

        if (levels < 0)
        {
            // This starts at the parent so this component's own OnTrigger methods are not called
            // again.
            this.transform.parent.gameObject.SendMessageUpwards(methodName, collider, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            Transform parentTrans = this.transform.parent;
            int remainingLevels = levels;
            // This uses the same counting as the collision version. With levels 0 nothing is sent,
            // and with levels 1 only the direct parent gets it.
            while( --remainingLevels > -1 && parentTrans != null )
            {
                parentTrans.SendMessage(methodName, collider, SendMessageOptions.DontRequireReceiver);
                parentTrans = parentTrans.parent;
            }
        }
    }
}


/// <summary>
/// ColliderEventHook allows anyone to get collision events by iither attaching thier component or attaching a hook
/// </summary>
public class ColliderEventHook : MonoBehaviour
{
    public delegate void CollisionCallback(Collision collision);
    public delegate void TriggerCallback(Collider collider);

    public CollisionCallback CollisionEnter;
    public CollisionCallback CollisionStay;
    public CollisionCallback CollisionExit;

    public TriggerCallback TriggerEnter;
    public TriggerCallback TriggerStay;
    public TriggerCallback TriggerExit;

    #region Public_Methods

    public static ColliderEventHook AttachCollisionEnterListener(GameObject go, CollisionCallback callback)
    {
        ColliderEventHook cmp = GetOrCreateBubbleComp(go);
        if (cmp != null)
        {
            // Assigning replaces any earlier callback, so each event keeps one listener. The last
            // one attached wins, and passing null removes it.
            cmp.CollisionEnter = callback;
        }
        return cmp;
    }

    public static ColliderEventHook AttachCollisionStayListener(GameObject go, CollisionCallback callback)
    {
        ColliderEventHook cmp = GetOrCreateBubbleComp(go);
        if (cmp != null)
        {
            cmp.CollisionStay = callback;
        }
        return cmp;
    }

    public static ColliderEventHook AttachCollisionExitListener(GameObject go, CollisionCallback callback)
    {
        ColliderEventHook cmp = GetOrCreateBubbleComp(go);
        if (cmp != null)
        {
            cmp.CollisionExit = callback;
        }
        return cmp;
    }

    public static ColliderEventHook AttachTriggerEnterListener(GameObject go, TriggerCallback callback)
    {
        ColliderEventHook cmp = GetOrCreateBubbleComp(go);
        if (cmp != null)
        {
            cmp.TriggerEnter = callback;
        }
        return cmp;
    }

    public static ColliderEventHook AttachTriggerStayListener(GameObject go, TriggerCallback callback)
    {
        ColliderEventHook cmp = GetOrCreateBubbleComp(go);
        if (cmp != null)
        {
            cmp.TriggerStay = callback;
        }
        return cmp;
    }

    public static ColliderEventHook AttachTriggerExitListener(GameObject go, TriggerCallback callback)
    {
        ColliderEventHook cmp = GetOrCreateBubbleComp(go);
        if (cmp != null)
        {
            cmp.TriggerExit = callback;
        }
        return cmp;
    }

    #endregion

    #region Private_Methods

    private static ColliderEventHook GetOrCreateBubbleComp( GameObject go)
    {
        if ( go == null )
        {
            // For a null GameObject no hook is made, and every Attach method returns null.
            return null;
        }

        // An existing hook is reused, so repeated Attach calls on one object never stack up
        // components.
        ColliderEventHook cmp = go.GetComponent<ColliderEventHook>();
        if (cmp == null)
        {
            cmp = go.AddComponent<ColliderEventHook>();
        }

        return cmp;
    }

    #endregion


    #region Unity Methods

    void OnCollisionEnter(Collision collision)
    {
        // If nothing is attached, events are dropped.
        if ( CollisionEnter != null )
        {
            CollisionEnter(collision);
        }
    }


    void OnCollisionStay(Collision collision)
    {
        if (CollisionStay != null)
        {
            CollisionStay(collision);
        }
    }


    void OnCollisionExit(Collision collision)
    {
        if (CollisionExit != null)
        {
            CollisionExit(collision);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (TriggerEnter != null)
        {
            TriggerEnter(collider);
        }
    }


    void OnTriggerStay(Collider collider)
    {
        if (TriggerStay != null)
        {
            TriggerStay(collider);
        }
    }


    void OnTriggerExit(Collider collider)
    {
        if (TriggerExit != null)
        {
            TriggerExit(collider);
        }
    }

    #endregion
}
