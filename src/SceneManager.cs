/*
 * Persists across scene loads and runs each scene change as a coroutine: leave transition, level
 * load (directly or through a loading scene with its own transitions), state initialization,
 * time-sliced initialization of registered ExtendedMonoBehaviours, state activation, then enter
 * transition. MonoBehaviours found for ITransitionAware get a message before and after each
 * transition. Behaviours registered outside a scene load are picked up by Update and initialized
 * in the same batched way. InitializingScene rejects overlapping loads and keeps Update from
 * starting a second batch during one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class SceneManager : BaseManager 
{
    public const float AimedFPS = 30.0f;
    /// <summary>
    /// Threshold in milliseconds; a behaviour whose Initialize takes longer is listed in the
    /// debug-build warning.
    /// </summary>
    public const float ExtendedBehaviourMaxLoadTime = 10.0f;

    [HideInInspector]
    public float progressLoadingScene = -1.0f;
    [HideInInspector]
    public bool InitializingScene = false;
    [HideInInspector]
    public Color fadeColor = Color.grey;

    private List<ExtendedMonoBehaviour> extendedBehaviours = new List<ExtendedMonoBehaviour>();
    private ExtendedMonoBehaviour currentLoadingBehaviour;

    private bool initializingBehaviours;

    private string currentScene = string.Empty;


    private StateManager stateManager;
    private TransitionLibrary transitionLibrary;
    private Camera transitionCamera;

    private bool FallBackToDefaultTransition = false;

    private static bool hasCheckedForInvalidBehaviours = false;

    public override int Order
    {
        get { return 2; }
    }

    public override void Awake()
    {
        // Keeping the manager alive lets its running coroutines continue through LoadLevelAsync.
        DontDestroyOnLoad(gameObject.transform);

        currentScene = Application.loadedLevelName;

        transitionLibrary = TransitionLibrary.LoadDataObject();
        

        GameObject camObj = GameObject.Find("r_TransitionCamera");
        transitionCamera = camObj.camera;

        // The transition camera stays off outside transitions; DoLoadScene switches it off again
        // after the leave transition and at the end.
        if(transitionCamera != null)
            transitionCamera.enabled = false;
    }

    public void Update()
    {
        // initializingBehaviours stops a new batch from starting every frame while one runs;
        // during a scene load, the load coroutine runs the batch itself.
        if (InitializingScene || initializingBehaviours || extendedBehaviours.Count <= 0)
            return;

        initializingBehaviours = true;

        StartCoroutine(InitializeExtendedBehaviours());
    }


    public override void Startup(ManagersSystem managerSystem)
    {
        base.Startup(managerSystem);
        stateManager = managerSystem.Get<StateManager>();
    }

    public override void Pause() { }
    public override void Resume() { }
    public override void Shutdown() { }

    public void LoadScene(string newSceneName, object stateData)
    {
        StartCoroutine(DoLoadScene(newSceneName, stateData));
    }

    public IEnumerator DoLoadScene(string newSceneName, object stateData)
    {
        // A second request while a load is in progress is dropped, not queued.
        if (InitializingScene)
        {
            Jets.LogWarning("Trying to initialize a scene when already initializing another one");
            yield break;
        }


        InitializingScene = true;

        //==============================

        TransitionPreset preset = transitionLibrary.GetPresetFromScene(currentScene, newSceneName);

        // With no matching preset and fallback off, the scene still loads, just without leave or
        // enter transitions.
        if(preset == null)
        {
            if (FallBackToDefaultTransition)
            {
                preset = transitionLibrary.GetPresetByName("DirectTransitionFadeWhite");
                if(preset == null)
                {
                    Jets.LogError("Default preset 'DirectTransitionFadeWhite' could not be found, please import the default transitions xml to ensure you've got default transitions");
                    yield break;
                }
            }
            else
            {
                Jets.Log("FallBackToDefaultTransition == false; don't play any transitions.");
            }
        }

        //fire OnBeforeLeaveTransition callbacks
        NotifyTransitionAwares("BeforeLeaveTransition");

        ITransitionType transitionType = null;
        if(preset != null)
        {
            //Create leavetransition
            transitionType = CreateTransition(transitionLibrary.GetTransitionData(preset.LeaveTransition));

            transitionType.StateData = stateData;
            //Start the leave transition
            yield return StartCoroutine(PerformTransition(transitionType));
        }

        //Disable the transition camera, don't need it at this point
        if (transitionCamera != null)
        {
            transitionCamera.enabled = false;
        }

        //fire OnAfterLeaveTransition callbacks
        NotifyTransitionAwares("AfterLeaveTransition");


        // Set before the load, so the timing log and later preset lookups use the new scene's
        // name.
        currentScene = newSceneName;

        //==============================

        if (preset == null || preset.TransitionLoadType == "None")
        {
            yield return Application.LoadLevelAsync(newSceneName);
        }

        if (preset != null)
        {
            TransitionLoadType loadType = transitionLibrary.GetLoadType(preset.TransitionLoadType);
            if (loadType != null)
            {
                Jets.Log("Loading Loading scene + transitions");
                yield return StartCoroutine(LoadLoadingType(loadType, newSceneName));
            }
            else
            {
                Jets.Log("Can't Load scene + transitions. loadType == null");
            }
        }


        //init sceneState 
        stateManager.InitializeSceneState();

        //==============================
        
        if (extendedBehaviours.Count != 0)
        {
            //Load Extended Behaviours
            yield return StartCoroutine(InitializeExtendedBehaviours());
        }
        else if (Debug.isDebugBuild)
        {
            Jets.Log("Didn't find any ExtendedMonoBehaviour to Initialize");
        }


        //Activate the new scene
        stateManager.ActivateSceneState();

        //==============================

        NotifyTransitionAwares("BeforeEnterTransition");

        if(preset != null)
        {
            //Create transition
            transitionType = CreateTransition(transitionLibrary.GetTransitionData(preset.EnterTransition));
            transitionType.StateData = stateData;

            //Perform the transition
            yield return StartCoroutine(PerformTransition(transitionType));
        }

        NotifyTransitionAwares("AfterEnterTransition");


        // Clearing the flag lets Update run batches again and lets the next LoadScene proceed.
        InitializingScene = false;
        transitionCamera.enabled = false;
    }

    /// <summary>
    /// Load the specified loading type
    /// </summary>
    private IEnumerator LoadLoadingType(TransitionLoadType loadType, string targetSceneName)
    {
        //null check
        if(loadType == null)
        {
            Jets.LogError("LoadLoadingType == null");
        }

        //Create the two transitions, enter and leave, we do them here, so they're finished before we load the scene
        ExposedType<TransitionAction> action = new ExposedType<TransitionAction>(loadType.TransitionAction);
        // The action instance is made with Activator.CreateInstance, given TransitionActionArg,
        // and awaited in full before LoadingSceneRoot is searched for.
        TransitionAction transitionAction = (TransitionAction)Activator.CreateInstance(action.GetType());

        transitionAction.ActionArg = loadType.TransitionActionArg;
        
        yield return StartCoroutine(transitionAction.DoAction());

        //Search the loadingscene object
        GameObject loadingSceneRootGob = GameObject.Find("LoadingSceneRoot");

        //Overwrite the MainCamera
        Camera loadingSceneCam = null;
        if(loadingSceneRootGob != null)
        {
            // Keeping the root alive through the target load keeps the loading scene on screen
            // until the second half of the transition; it is then destroyed explicitly.
            DontDestroyOnLoad(loadingSceneRootGob);
            if(Camera.main != null)
            {
                if (Camera.main.depth != 99.0F)
                {
                    Jets.LogWarning("Main camera does not have a depth of 99, please make sure it does");
                }
                // Depth 99 puts this camera in front of any with lower depth; the value is forced
                // even after the warning.
                Camera.main.depth = 99.0F;
                loadingSceneCam = Camera.main;
            }
            else
            {
                Jets.LogError("No camera found in the loadingscene? what madness is this? Make sure you have a camera(tagged MainCamera) with the depth of 99");
            }
        }
        else
        {
            Jets.LogError("LoadingSceneRoot gameobject could not be found, if you are using a loading scene, make sure you put /ALL/ gameobjects in a root object called 'LoadingSceneRoot'.");
        }

        //Load 1st half of transition
        ITransitionType transitionType = CreateTransition(transitionLibrary.GetTransitionData(loadType.EnterTransition));
        if (transitionType != null)
        {
            yield return StartCoroutine(PerformTransition(transitionType));
        }

        // NameToLayer returns -1 for an unknown name, and masking with 31 turns that into bit 31.
        int loadingSceneLayer = LayerMask.NameToLayer("LoadingScene");

        // The target level loads between the two halves of the load type's transition.
        yield return Application.LoadLevelAsync(targetSceneName);

        if(loadingSceneCam != null)
        {
            // Camera.main was captured before the load; its AudioListener is removed now that the
            // target scene is in.
            AudioListener listener = loadingSceneCam.GetComponent<AudioListener>();
            if(listener != null)
            {
                Destroy(listener);
            }
        }

        UnityEngine.Light[] loadingSceneLights = FindObjectsOfType<UnityEngine.Light>();
        foreach (UnityEngine.Light light in loadingSceneLights)
        {
            if(light.gameObject.layer != loadingSceneLayer)
            {
                // Clears the LoadingScene layer's bit from every other light's culling mask, so
                // lights outside that layer do not light it; e.g. layer 8 gives ~(1 << 8),
                // clearing the 0x100 bit.
                light.cullingMask &= ~(1 << (loadingSceneLayer & 31));
            }
        }

        //Load 2nd half of transition
        transitionType = CreateTransition(transitionLibrary.GetTransitionData(loadType.LeaveTransition));
        if (transitionType != null)
        {
            yield return StartCoroutine(PerformTransition(transitionType));
        }

        //Destroy loadingscene
        if (loadingSceneRootGob != null)
        {
            Jets.Log("Removing LoadingSceneRoot");
            Destroy(loadingSceneRootGob);
        }

        yield break;
    }

    private ITransitionType CreateTransition(TransitionData transitionData)
    {
        // The runtime type of TransitionType decides which class is created; each call makes a new
        // instance and gives it the arguments and the shared transition camera before Initialize.
        Type type = transitionData.TransitionType.GetType();
        ITransitionType transitionType = (ITransitionType)Activator.CreateInstance(type);
        transitionType.Args = transitionData.TransitionArgs;
        transitionType.TransitionCamera = transitionCamera;
        transitionType.Initialize();

        return transitionType;
    }

    private void NotifyTransitionAwares(string methodName)
    {
        List<MonoBehaviour> transitionAwares = GameObjectHelper.GetMonoBehavioursByInterface<ITransitionAware>();

        for(int i = 0; i < transitionAwares.Count; i++)
        {
            // Each receiver is tried separately, so an exception in one does not stop the message
            // from reaching the rest.
            try
            {
                transitionAwares[i].SendMessage(methodName);
            }
            catch(Exception ex)
            {
                Jets.LogWarning("Could not execute '" + methodName + "' on monoBehaviour '" + transitionAwares[i] + "', ex=" + ex.ToString());
            }
        }
    }

    private IEnumerator PerformTransition(ITransitionType transitionType)
    {
        // The three phases run strictly in order, and each is waited on in full before the next
        // starts.
        yield return StartCoroutine(CoroutineHelper.RunSaveCoroutine(transitionType.BeforeTransition()));
        yield return StartCoroutine(CoroutineHelper.RunSaveCoroutine(transitionType.DoTransition()));
        yield return StartCoroutine(CoroutineHelper.RunSaveCoroutine(transitionType.AfterTransition()));

        yield break;
    }

    private IEnumerator InitializeExtendedBehaviours()
    {
        StringBuilder loadInfoBuilder = new StringBuilder();

        float time = Time.realtimeSinceStartup;

        float before = 0;
        float diff = 0;
        int i = -1;
        // Time-slices the work: the inner loop runs Initialize until 20 ms of real time have
        // passed in the slice, then waits for the end of frame and resumes at the next index. E.g.
        // five behaviours taking 8 ms each run 0, 1 and 2 in one frame (24 ms) and 3 and 4 in the
        // next. i starts at -1 because the inner loop pre-increments, and Count is read on each
        // pass, so behaviours registered during initialization are included.
        while (i < extendedBehaviours.Count)
        {
            before = Time.realtimeSinceStartup;
            while (++i < extendedBehaviours.Count)
            {
                // Destroyed entries compare equal to null and are skipped.
                if(extendedBehaviours[i] == null)
                {
                    continue;
                }

                currentLoadingBehaviour = extendedBehaviours[i];
                //Initialize persecond taken
                float initTime = Time.realtimeSinceStartup;
                //Start the initialize coroutine
                yield return StartCoroutine(CoroutineHelper.SendMessageSynced(currentLoadingBehaviour, "Initialize", false));

                // realtimeSinceStartup is in seconds, so multiplying by 1000 gives milliseconds to
                // compare with ExtendedBehaviourMaxLoadTime.
                float realTakenTime = (Time.realtimeSinceStartup - initTime) * 1000.0f;

                if(realTakenTime > ExtendedBehaviourMaxLoadTime)
                {
                    loadInfoBuilder.Append(currentLoadingBehaviour + " (" + realTakenTime + "), ");
                }

                diff = (Time.realtimeSinceStartup - before) * 1000.0f;
                // A negative difference is treated as a full slice.
                if (diff >= 20.0f || diff < 0)
                {
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }


        // Behaviours are flagged only after every Initialize call has returned, which enables them
        // all together.
        ExtendedMonoBehaviour[] behaviours = new ExtendedMonoBehaviour[extendedBehaviours.Count];
        extendedBehaviours.CopyTo(behaviours);

        for (i = 0; i < behaviours.Length; i++)
        {
            behaviours[i].Initialized = true;
        }

        if (Debug.isDebugBuild)
        {
            if(loadInfoBuilder.Length > 0)
            {
                Jets.LogWarning("The following ExtendedMonoBehaviours took longer than ExtendedBehaviourMaxLoadTime(" + ExtendedBehaviourMaxLoadTime + ") MS to load and should use a spreaded IEnumerator Initialize to avoid hickups: " + loadInfoBuilder.ToString());
            }
            Jets.Log("Time taken to load ExtendedMonoBehaviours in '" + currentScene + "': " + (Time.realtimeSinceStartup - time) + " seconds");
        }

        // Replacing the list with an empty one makes the next batch start fresh and leaves Update
        // nothing to do.
        extendedBehaviours = new List<ExtendedMonoBehaviour>();

        initializingBehaviours = false;
    }

    public void AddExtendedBehaviour(ExtendedMonoBehaviour behaviour)
    {
        // ExtendedMonoBehaviour.Awake calls this; the behaviour waits here, disabled, until the
        // next batch.
        extendedBehaviours.Add(behaviour);
    }
}
