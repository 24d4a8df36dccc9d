using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;




/// <summary>
/// Base state class inherited by VisualState, SceneState and GameState. This class handles basic activating/deactivating of states
/// as well as the global GameState Pause/Resume system.
/// </summary>
public class BaseState : MonoBehaviour, IState, IStateAware, ITransitionAware, IPausable
{

    /// <summary>
    /// Every Jets.Log call in this class is gated on this flag, so flipping it turns on the trace
    /// of activate, deactivate, initialize and pause calls for all states.
    /// </summary>
    private static readonly bool SHOW_BASE_DEBUG = false;

    protected const string StatePrefabPath = "GameFlow/States/";
    protected const string ControllerPrefabPath = "GameFlow/Controllers/";
    protected const string NGUIPrefabPath = "UGUI/";



    #region -=-=-=-=-=-=-=-=-=-=-=-=- Members  -=-=-=-=-=-=-=-=-=-=-=-=-
    /// <summary> Value to determine whether state should be un/initialized and un/activated recursively </summary>
    protected bool activateChildren = true;
    /// <summary> Value to determine whether state should been initialized recursively </summary>
    protected bool initializeChildren = true;
    /// <summary> Determine whether we should automatically disable this state on pause </summary>
    protected bool disableOnPause = true;
    /// <summary> Determine whether to change gameObject{active=true} when activating. Not recommended if true </summary>
    protected bool shouldToggleEnable = true;
    /// <summary> Determine whether child states are destroyed and removed when deactivating </summary>
    protected bool removeChildrenOnDeactivate = true;
    /// <summary>
    /// List containing all associated child states.
    /// WARNING: notice the [HideInInspector]! These values are dangerous to change via scene
    /// since this is the 'actual' internal state management. (And trust me, you want as little serialized
    /// fields as possible visible in the editor when workin with teams...) SO DONT TOUCH!
    /// </summary>
    [HideInInspector]
    public List<BaseState> Children = new List<BaseState>();
    /// <summary> When true and opting for 'yield activate', this state will be guaranteed activated after this member resolves to true </summary>
    [HideInInspector]
    public bool IsTogglingActivate = false;
    /// <summary> Reference to this state's one and only parent state </summary>
    [HideInInspector]
	public BaseState ParentState;
    /// <summary> Flag to determine whether or not the state currently is paused </summary>
    protected bool isPaused = false;
    /// <summary> Reference to persistent data shared with other states across a scene </summary>
    protected StateManager stateManager = null;
    
    /// <summary>
    /// Backing cache for sceneState. Once it is set, later changes to ParentState are not seen.
    /// </summary>
    private SceneState _sceneState;
    protected SceneState sceneState
    {
        // Walks up the ParentState chain to the first SceneState. If none is found, the cache
        // stays null and the walk is repeated on the next access.
        get
        {
            // Cache SceneState instance when it gets set
            if (_sceneState == null)
            {
                // Maybe we ARE the SceneState, {yey! cast works!}
                if (this is SceneState)
                {
                    _sceneState = (SceneState)this;
                    return _sceneState;
                }

                BaseState scene = ParentState;
                while (scene != null)
                {
                    // We found our target parent state, which should be a scene state. \{o_o}/, casting too!
                    if (scene is SceneState)
                    {
                        break;
                    }

                    scene = scene.ParentState;
                }

                // Here scene is either a SceneState or null, so this cast cannot throw.
                _sceneState = (SceneState)scene;
            }

            return _sceneState;
        }
    }



    /// <summary> Flag to determine whether or not the state is visibile. Do not use activeSelf or activeHierarchy since parent can be inactive </summary>
    [HideInInspector]
    private bool activated = false;
    /// <summary>
    /// The setter writes the flag directly and skips the activation coroutine and the
    /// OnActivate/OnDeactivate hooks.
    /// </summary>
    public bool Activated { get { return activated; } set { activated = value; } }

    /// <summary> Flag to determine whether or not the state currently is paused </summary>
    public bool IsPaused { get { return isPaused; } }
    /// <summary> Used as ReadOnly persistent storage space across states </summary>
    public object StateData;

    /// <summary>
    /// The state manager needs to have a way of setting this but nobody else.
    /// </summary>
    public StateManager StateManager { set { stateManager = value; } }
    #endregion



    #region -=-=-=-=-=-=-=-=-=-=-=-=- Public Functions  -=-=-=-=-=-=-=-=-=-=-=-=-

    /// <summary>
    /// Activate with object data as argument. Shortcut 
    /// </summary>
    public void Activate(object stateData)
    {
        // StateData is replaced even when the Activate below returns early because the state is
        // already active or still toggling.
        StateData = stateData;

        if (SHOW_BASE_DEBUG)
        {
            Jets.Log("- " + this.GetType() + "::Activate(object stateData), stateData=" + stateData);
        }

        Activate();
    }

    /// <summary>
    /// Standard Activate() function. Activation runs in a coroutine; IsTogglingActivate stays true
    /// until the state is activated.
    /// </summary>
    public virtual void Activate()
    {
        // Calls made while already active or mid-toggle are ignored. IsTogglingActivate is cleared
        // only at the end of LoadToggleActivated.
        if (Activated || IsTogglingActivate)
            return; //RETURN RETURN

        IsTogglingActivate = true;

        if (SHOW_BASE_DEBUG)
        {
            Jets.Log("- " + this.GetType() + "::Activate()");
        }

        //Activate self and remove flag
        gameObject.SetActive(true);

        // The GameObject was activated just above because Unity cannot start a coroutine on an
        // inactive GameObject. Activated becomes true only once the coroutine reaches its flag
        // step.
        StartCoroutine(LoadToggleActivated(true));
    }

    /// <summary>
    /// Same as normal Activate() but also executes Initialize() before
    /// </summary>
    public virtual void Activate(bool initialize)
    {
        if (initialize)
        {
            // Initialize runs before activation, so children are initialized before any of them is
            // activated.
            Initialize();
        }

        Activate();
    }

    /// <summary>
    /// Adds a state as a child. Unsures runtime consistency and assumes management over child. Can only belong to one parent at any given moment.
    /// </summary>
	public virtual void AddChildState(BaseState state)
    {
        // ParentState and StateManager are overwritten. The state is not removed from any earlier
        // parent's Children. If this state has no stateManager yet, the child gets null.
        Children.Add(state);
        state.ParentState = this;
        state.StateManager = stateManager;
    }

    /// <summary>
    /// Deactivate function
    /// </summary>
    public virtual void Deactivate()
    {
        // Mirrors the Activate guard: an inactive or still-toggling state ignores the call.
        if (!Activated || IsTogglingActivate)
            return; //RETURN RETURN

        IsTogglingActivate = true;

        if (SHOW_BASE_DEBUG)
        {
            Jets.Log("- " + this.GetType() + "::Deactivate()");
        }

        // Deactivate children
        if (activateChildren)
        {
            // Children are deactivated before they are destroyed. Each child applies its own
            // guard, so inactive ones are skipped.
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Deactivate();
            }
        }

        // Destroy and remove the children
        if (removeChildrenOnDeactivate)
        {
            // The loop runs backwards so RemoveAt never shifts an index that is still to be
            // visited.
            int i = Children.Count;
            while (--i > -1)
            {
                // This destroys the state's GameObject along with its hierarchy. Unity defers the
                // destruction to the end of the frame.
                Destroy(Children[i].gameObject);
                Children[i] = null;
                Children.RemoveAt(i); //Remove purely cause of naming conventions readability
            }

            //Clean up once in a while
            Children.Clear();
        }

        // Trigger coroutine last because we have to put if calls for the destruction
        StartCoroutine(LoadToggleActivated(false));
    }

    /// <summary>
    /// Initialize function
    /// </summary>
    public virtual void Initialize()
    {
        if (SHOW_BASE_DEBUG)
        {
            Jets.Log("- " + this.GetType() + "::Initialize()");
        }

        // With initializeChildren false, only this state's own Initialize override runs.
        if (initializeChildren)
        {
            //Initiate children
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Initialize();
            }
        }
    }

    /// <summary>
    /// Hook for pausing behavior
    /// </summary>
    protected virtual void OnPause() { }

    /// <summary>
    /// Hook for resuming behavior
    /// </summary>
    protected virtual void OnResume() { }

	/// <summary>
	/// Hook for activating behavior
	/// </summary>
	protected virtual void OnActivate() { }

	/// <summary>
	/// Hook for deactivating behavior
	/// </summary>
	protected virtual void OnDeactivate() { }

    /// <summary>
    /// Overrideable IStateAware implementation
    /// </summary>
    public virtual void OnChildStateChange(BaseState state, bool activated)
    {
    }
    
    public virtual void OnGameStateChange(BaseState oldState, GameState newState, bool newScene) { }
    public virtual void OnSceneStateChange(BaseState oldState, SceneState newState) { }
    public virtual void OnVisualStateChange(BaseState oldState, VisualState newState, bool newScene) { }


    /// <summary>
    /// Pause the state system triggered by the global GameState
    /// </summary>
    public void Pause()
    {
        if (SHOW_BASE_DEBUG)
        {
            Jets.Log("- (" + GetType() + ") Pause");
        }

        // Pause is idempotent: a second call returns before OnPause runs again.
        if (isPaused)
        {
            return;        //RETURN RETURN
        }

        isPaused = true;

        // Only activated states toggle enabled. An inactive state keeps its enabled flag through
        // pause and resume.
        if (disableOnPause && activated)
        {
            enabled = false;
        }

        OnPause();
    }

    /// <summary>
    /// Resume the state system triggered by the global GameState
    /// </summary>
    public void Resume()
    {
        if (SHOW_BASE_DEBUG)
        {
            Jets.Log("- (" + GetType() + ") Unpause");
        }

        // Resume without a prior Pause is a no-op and does not call OnResume.
        if (!isPaused)
        {
            return; //RETURN RETURN
        }

        isPaused = false;

        if (disableOnPause && activated)
        {
            enabled = true;
        }

        OnResume();
    }

    /// <summary>
    /// Create a state gameobject (of dynamic type) backup functionality if child should have a prefab available
    /// but developer is lazy.
    /// </summary>
    /// <param name="stateType"></param>
    /// <returns></returns>
    private GameObject CreateStateGameObject(Type stateType)
    {
        // GUI states get a RectTransform stretched over the UI root canvas. Other states get a
        // plain GameObject under r_GameFlow.
        if (stateType.IsSubclassOf(typeof(GuiState)))
        {
            var stateGO = new GameObject(stateType.Name, typeof(RectTransform));

            //Set rect transform component properties with temporary stretch approach
            var rec = stateGO.GetComponent<RectTransform>();
            // worldPositionStays false keeps the rect values local to the canvas. Anchors 0..1
            // with zero offsets then fill the parent.
            rec.SetParent(FindOrCreateUIRoot().transform, false);
            rec.anchoredPosition = Vector2.zero;
            rec.anchorMin = Vector2.zero;
            rec.anchorMax = Vector2.one;
            rec.offsetMin = Vector2.zero;
            rec.offsetMax = Vector2.zero;

            Jets.LogWarning(stateType.Name + " is a GuiState, but the prefab could not be loaded! Creating placeholder instead!");
            
            return stateGO;
        }
        else
        {
            var gameFlowFolderGO = GameObject.Find("r_GameFlow");

            if (gameFlowFolderGO == null)
            {
                gameFlowFolderGO = new GameObject("r_GameFlow");
            }

            // eg. r_VisualStates under r_GameFlow
            var childContainerBaseStateFolderName = "r_" + stateType.BaseType + "s";
            // FindChild searches direct children of r_GameFlow by name only.
            var baseStateFolderTransform = gameFlowFolderGO.transform.FindChild(childContainerBaseStateFolderName);

            if (baseStateFolderTransform == null)
            {
                baseStateFolderTransform = new GameObject(childContainerBaseStateFolderName).transform;
                baseStateFolderTransform.parent = gameFlowFolderGO.transform;
            }

            // The folder transform is reset on every call, including for folders that already
            // exist.
            baseStateFolderTransform.localPosition = Vector3.zero;
            baseStateFolderTransform.localScale = Vector3.one;

            // New gameObject based on the state name
            var stateGO = new GameObject(stateType.Name)
            {
                transform = { parent = baseStateFolderTransform, localPosition  = Vector3.zero, localScale = Vector3.one }
            };

            return stateGO;
        }
    }

    protected GameObject FindOrCreateUIRoot()
    {
        // GameObject.Find returns only active objects, so an inactive r_UIRoot is not found here
        // and another root gets created.
        var UIRoot = GameObject.Find("r_UIRoot");

        if (UIRoot == null)
        {
            UIRoot = InitCanvasSettings("r_UIRoot", true, true);
        }

        // Scope needs at least 1 Event system
        if (Object.FindObjectOfType<EventSystem>() == null)
        {
            Jets.LogWarning("No EventSystem found. Will make one dynamically");
            var eventSystemGO = new GameObject("EventSystem", typeof(EventSystem));

            eventSystemGO.AddComponent<StandaloneInputModule>();
            eventSystemGO.AddComponent<TouchInputModule>();
        }

        return UIRoot;
    }

    protected GameObject FindOrCreateUIStorage()
    {
        // The storage canvas is created disabled and without a raycaster, so UI parked here is
        // neither drawn nor clickable.
        var uiStorageName = "r_UIRootStorage (not rendered)";
        var UIStorage = GameObject.Find(uiStorageName);

        if (UIStorage == null)
        {
            UIStorage = InitCanvasSettings(uiStorageName, false, false);
        }

        return UIStorage;
    }

    /// <summary>
    /// Init Canvas settings for root and storage GUI navigations
    /// </summary>
    /// <param name="name"></param>
    /// <param name="canvasActive"></param>
    /// <param name="addRaycaster"></param>
    /// <returns></returns>
    private GameObject InitCanvasSettings (string name, bool canvasActive, bool addRaycaster)
    {
        var canvasRoot = new GameObject(name, typeof (RectTransform));
        var canvas = canvasRoot.AddComponent<Canvas>();
        var scaler = canvasRoot.AddComponent<CanvasScaler>();

        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.pixelPerfect = false;
        canvas.enabled = canvasActive;

        if (!canvasActive)
        {
            // Move the canvas off screen in case it is not rendered
            canvas.transform.position = new Vector3(-Screen.width, canvas.transform.position.y, canvas.transform.position.z);
        }
         
        // Every created canvas copies the shared scaler settings, so root and storage scale
        // identically.
        scaler.uiScaleMode = UnityUIGlobals.CanvasScalerSettings.uiScaleMode;
        scaler.referenceResolution = UnityUIGlobals.CanvasScalerSettings.referenceResolution;
        scaler.screenMatchMode = UnityUIGlobals.CanvasScalerSettings.screenMatchMode;
        scaler.matchWidthOrHeight = UnityUIGlobals.CanvasScalerSettings.matchWidthOrHeight;

        if (addRaycaster)
        {
            canvasRoot.AddComponent<GraphicRaycaster>();
        }
        return canvasRoot;
        
    }

    /// <summary>
    /// Finds or creates a child state of the given type and adds it as a child
    /// </summary>
    public BaseState CreateChildState(Type childType)
    {
        // Any existing instance of the type anywhere in the scene is reused, even one already
        // listed as another state's child.
        var child = (BaseState) FindObjectOfType(childType);

        if (child == null)
        {
            //Get my type
            Type myType = GetType();

            //Resolve 'my' scene name, scene state type name for visualstate/controller states
            string myName = (myType == typeof(SceneState) ? ((SceneState)this).MySceneName : myType.Name);

            //Try find prefab
            string statePrefabPath = StatePrefabPath + myName + "/" + childType.Name;
            // Lookup order: the parent-specific folder, then the Shared folder, then a generated
            // placeholder GameObject.
            var p = (BaseState)Resources.Load(statePrefabPath, typeof(BaseState));

            // If we have not found the prefab try the shared folder
            if (p == null)
            {
                p = (BaseState)Resources.Load("GameFlow/States/Shared/" + childType.Name, typeof(BaseState));
            }


            if (p != null)
            {
                //Load prefab
                child = (BaseState)Object.Instantiate(p);
                // Instantiate appends "(Clone)" to the name, so the prefab name is restored here.
                child.name = p.name;
            }
            else //Create dynamically
            {
                child = (BaseState)CreateStateGameObject(childType).AddComponent(childType);
                // Only the parent-specific path is reported, although the Shared folder was also
                // tried.
                Jets.LogWarning("Prefab could not be found at " + statePrefabPath + ", creating placeholder instead!");
            }
        }

        //Set initial hide values
        if (child is GuiState)
        {
            ((GuiState)(child as object)).SetVisible(false);
        }
        else
        {
            // Non-GUI states start at the parent's origin with unit scale. GUI states are instead
            // created hidden.
            child.transform.localPosition = Vector3.zero;
            child.transform.localScale = Vector3.one;
        }

        //Save the pooped out instance to MY child list
        child.gameObject.SetActive(true);
        // The child's GameObject is active from here on, but the state is not Activated until its
        // own Activate runs.
        AddChildState(child);

        return child;
    }

    /// <summary>
    /// Returns true only for RectTransform children, which keep their local layout. A plain
    /// Transform keeps its world position, and false is returned.
    /// </summary>
    public static bool SetParent(Transform parent, Transform child)
    {
        if (child == null || parent == null)
        {
            return false;
        }

        var childRectTransform = child.GetComponent<RectTransform>();

        if (childRectTransform != null)
        {
            childRectTransform.SetParent(parent, false);
            return true;
        }
        child.parent = parent;
        return false;
    }

    /// <summary>
    /// Finds child state by type
    /// </summary>
    /// <param name="stateType"></param>
    /// <returns></returns>
    public BaseState GetChildByType(Type stateType)
    {
        for (int i = 0; i < Children.Count; i++)
        {
            // Matches the exact type only, so subclasses of stateType are not returned. Null
            // entries are skipped.
            if (Children[i] != null && Children[i].GetType() == stateType)
            {
                return Children[i];
            }
        }

        return null;
    }

    public void InitializeChildByType(Type stateType)
    {
        var child = GetChildByType(stateType);

        if (child == null)
        {
            Jets.LogWarning("Trying to initialize '"+stateType+"', but could not find a child with that type");
            return;
        }

        child.Initialize();
    }
    #endregion




    #region -=-=-=-=-=-=-=-=-=-=-=-=- Private Functions  -=-=-=-=-=-=-=-=-=-=-=-=-

    /// <summary>
    /// Activation/deactivation coroutine),asynchronous state management.
    /// </summary>
    private IEnumerator LoadToggleActivated(bool activating)
    {
        // Only VisualStates nested below a non-SceneState parent run EnterState/LeaveState and
        // report to the state manager. This path needs stateManager to be set. The flags below
        // change only after the message coroutine finishes.
        if (this is VisualState && ParentState != null && !(ParentState is SceneState))
        {
            yield return StartCoroutine(CoroutineHelper.SendMessageSynced(this, activating ? "EnterState" : "LeaveState", false));

			// tell the state manager that this visual state changed activation
			stateManager.NotifyChildStateChange((VisualState)this, activating);
		}

        //Set transition flag to done
        activated = activating;
        // The flags are cleared before the hooks run, so OnActivate or OnDeactivate may call
        // Activate or Deactivate again without being blocked.
        IsTogglingActivate = false;

        //Send hooks
        if (activating)
        {
            OnActivate();
        }
        else
        {
            OnDeactivate();
        }

        // Children are activated only after the parent's OnActivate. Each child starts its own
        // coroutine. Deactivation of children happens earlier, inside Deactivate.
        if (activateChildren && activating)
        {
            //Initiate children
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Activate();
            }
        }

        if (shouldToggleEnable)
        {
            // Keeps enabled equal to activated, so Update stops on inactive states.
            enabled = activated;
        }
    }

    // This should be used if your observer requires the controller to exist
    // Sometimes the order of initalizing requires a state to invoke
    // this method for themselves from each other's methods
    protected T GetControllerOrCreate<T>() where T : BaseController
    {
        // Both helpers go through the scene's SceneState. For a non-scene state with no SceneState
        // ancestor, sceneState is null.
        if (this is SceneState)
        {
            return ((SceneState)(this as Object)).FindControllerOrCreate<T>() as T;
        }
        else
        {
            return sceneState.FindControllerOrCreate<T>() as T;
        }
    }


    // This function should only be used when we dont need observers not needing to wait for the controller
    // ex. Using an instance of controller to call methods
    protected T GetController<T>() where T : BaseController
    {
        if (this is SceneState)
        {
            return ((SceneState)(this as Object)).FindController<T>() as T;
        }
        else
        {
            var controller = sceneState.FindController<T>() as T;
            return controller;
        }
    }
    #endregion



    #region Obsolete transition functionality

    #pragma warning disable 108
    public virtual void BeforeEnterTransition() { }
    public virtual void AfterEnterTransition() { }
    public virtual void BeforeLeaveTransition() { }
    public virtual void AfterLeaveTransition() { }

    #endregion
}
