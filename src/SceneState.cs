/*
 * A state bound to one Unity scene that owns a set of child states and a registry of controllers.
 * Activate loads the scene when it is not the loaded one; otherwise it re-enters the current child
 * or starts a requested or first listed child. Child switches run as coroutines that send
 * LeaveState to the old child and EnterState to the new one, waiting for each, before activating
 * the new child and notifying the state manager. Controllers are collected from the scene in
 * Initialize and can be created on demand by type.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SceneState : BaseState
{
    [SceneName(true)]
    public string MySceneName = "EmptyScene";

    /// <summary>
    /// Only each entry's runtime type is used, as the type of a child state to create or find.
    /// </summary>
    public List<BaseStateType> ChildStateTypes = new List<BaseStateType>();
    /// <summary>
    /// Keyed by each controller's exact runtime type, so FindController&lt;T&gt; only matches that
    /// exact class.
    /// </summary>
    public Dictionary<Type, List<BaseController>> Controllers = new Dictionary<Type, List<BaseController>>();

    [HideInInspector]
    public bool FirstRun;

    private Type activateChildOnInit;
    private BaseState currentChild;
    private object optionalChildStateData;

    public BaseState CurrentChild
    {
        get
        {
            return currentChild;
        }
    }

    public sealed override void Activate()
    {
        if (Application.loadedLevelName != MySceneName)
        {
            // The scene load receives the child data; Activated is still set true below.
            stateManager.ManagerSystem.Get<SceneManager>().LoadScene(MySceneName, optionalChildStateData);
        }
        else if (currentChild != null)
        {
            // Re-entering the same child skips its leave step, since old and new are the same.
            StartCoroutine(ChangeChildState(currentChild, false));
        }
        else if (activateChildOnInit != null)
        {
            // FirstRun true passes newScene false, which lets ChangeChildState create the child if
            // it is missing.
            ChangeChildState(activateChildOnInit, optionalChildStateData, !FirstRun);
        }
        else if (ChildStateTypes.Count > 0)
        {
            ChangeChildState(ChildStateTypes[0].GetType(), optionalChildStateData, !FirstRun);
        }

        Activated = true;
    }

    public void Activate(Type childStateType, object childStateData)
    {
        if (!Activated)
        {
            // Before activation, the request is stored so the parameterless Activate picks this
            // child and data.
            activateChildOnInit = childStateType;
            optionalChildStateData = childStateData;
            Activate();
        }
        else
        {
            ChangeChildState(childStateType, childStateData, false);
        }
    }

    public IEnumerator ChangeChildState(BaseState newChildState, bool newScene = false)
    {
        if (currentChild != null && newChildState != currentChild)
        {
            // Waits for the old child's LeaveState handlers before deactivating it; remove false
            // keeps its GameObject.
            yield return StartCoroutine(CoroutineHelper.SendMessageSynced(currentChild, "LeaveState", false));
            DeactivateChild(currentChild, false);
        }
        
        if (newChildState != null)
        {
            yield return StartCoroutine(CoroutineHelper.SendMessageSynced(newChildState, "EnterState", false));
            newChildState.Activate(optionalChildStateData);
            newChildState.Activated = true;
            // currentChild still holds the old child here, so the notification gets both old and
            // new.
            stateManager.NotifyStateChange(currentChild, newChildState, newScene);
            currentChild = newChildState;
        }
        else
        {
            Jets.LogError("newChildState == NULL! Stuff will break.");
        }
    }

    public void ChangeChildState(Type childStateType, object stateData, bool newScene)
    {
        BaseState child = GetChildByType(childStateType);
        // With newScene true, no child is created, so a missing one reaches the coroutine as null
        // and only logs an error.
        if (!newScene && child == null)
        {
            child = CreateChildState(childStateType);
            child.StateData = optionalChildStateData;
            child.enabled = false;
            child.Initialize();
        }

        // Set before the coroutine runs, so the new child's Activate call receives this stateData.
        optionalChildStateData = stateData;
        StartCoroutine(ChangeChildState(child, newScene));
    }

    public bool ContainsChildType(Type childType)
    {
        for (int i = 0; i < ChildStateTypes.Count; i++)
        {
            if (ChildStateTypes[i].GetType() == childType)
            {
                return true;
            }
        }

        return false;
    }

    public override void Deactivate()
    {
        // Destroys the current child's GameObject; controllers are only dropped from the registry,
        // not destroyed.
        DeactivateChild(true);

        Controllers.Clear();

        base.Deactivate();
        Activated = false;
    }

    public override void Initialize()
    {
        // FindObjectsOfType finds active objects only; the first controller of each type wins, and
        // later duplicates only produce a warning.
        BaseController[] temp = FindObjectsOfType<BaseController>();
        for (int i = 0; i < temp.Length; i++)
        {
            if (Controllers.ContainsKey(temp[i].GetType()))
            {
                Jets.LogWarning("Already added type '" + temp[i].GetType() +
                                "' to the controllers array, it appears you've got a duplicate");
            }
            else
            {
                AddController(temp[i]);
            }
        }

        // Freeze child states
        foreach(BaseStateType child in ChildStateTypes)
        {
            Type childStateType = child.GetType();
            if(childStateType == activateChildOnInit) continue; // Skip the child we want to pre-activate

            // Every listed child except the pre-activate one is created disabled.
            BaseState childState = CreateChildState(childStateType);
            childState.enabled = false;
            childState.StateData = optionalChildStateData;
        }
        
        if (activateChildOnInit != null)
        {
            BaseState child = GetChildByType(activateChildOnInit);
            // The pre-activate child is created enabled and initialized here if it is missing; the
            // loop below skips its type.
            if (child == null)
            {
                child = CreateChildState(activateChildOnInit);
                child.StateData = optionalChildStateData;
                child.Initialize();
            }
        }

        foreach (BaseState childState in Children)
        {
            if(childState == null)
            {
                Jets.LogWarning("childState == null!!!");
                // break ends the loop, so children after a null entry are not initialized.
                break;
            }
            if (childState.GetType() == null)
            {
                Jets.LogWarning("childState.GetType() == null!!!");
                break;
            }
            if (childState.GetType() != activateChildOnInit)
            {
                childState.Initialize();
            }
        }

    }

    private void DeactivateChild(bool remove)
    {
        DeactivateChild(currentChild, remove);
    }

    private void DeactivateChild(BaseState child, bool remove)
    {
        if (child == null)
        {
            return;
        }

        child.Deactivate();
        child.enabled = false;
        child.Activated = false;
        if (remove)
        {
            Destroy(child.gameObject);
        }
    }

    private BaseController CreateControler<T>()
    {
        // Lookup order: an instance already in the scene, a prefab under the scene's folder, a
        // prefab in the shared folder, then a bare component on r_ControllerHolder.
        BaseController returnController = (BaseController)FindObjectOfType(typeof(T));

        if (returnController == null)
        {
            string sceneName = sceneState.MySceneName;

            // For a sceneState named EmptyScene, this tries ControllerPrefabPath + "EmptyScene/" +
            // the type's short name.
            BaseController resouce = (BaseController)Resources.Load(ControllerPrefabPath + sceneName + "/" + typeof(T).Name, typeof(BaseController));
            if (resouce == null)
            {
                resouce = (BaseController)Resources.Load("GameFlow/States/Shared/" + typeof(T).Name, typeof(BaseController));
            }
            
            GameObject controllerHolder = GameObject.Find("r_ControllerHolder");
            if (controllerHolder == null)
            {
                controllerHolder = new GameObject("r_ControllerHolder");
            }
            
            if (resouce != null)
            {
                returnController = (BaseController)Instantiate(resouce);
                returnController.transform.parent = controllerHolder.transform;
            }
            else
            {
                returnController = (BaseController)controllerHolder.AddComponent(typeof(T));
            }
           
        }

        AddController(returnController);

        return returnController;
    }

    private void AddController(BaseController controller)
    {
        Type controllerType = controller.GetType();
        if (!Controllers.ContainsKey(controllerType))
        {
            Controllers.Add(controllerType, new List<BaseController>());
        }
        Controllers[controllerType].Add(controller);
    }

    public BaseController FindController<T>()
    {
        if (!Controllers.ContainsKey(typeof(T)))
        {
            return null;
        }

        // Returns the first registered controller of that type; a list only exists once it holds
        // at least one entry.
        return Controllers[typeof(T)][0];
    }

    public BaseController FindControllerOrCreate<T>()
    {
        BaseController result = FindController<T>();
        if (result == null)
        {
            result = CreateControler<T>();
        }
        return result;
    }


    public List<BaseController> FindControllers<T>()
    {
        if (!Controllers.ContainsKey(typeof(T)))
        {
            return null;
        }

        // The live list is returned, and null rather than an empty list when the type is absent.
        return Controllers[typeof(T)];
    }

    public List<BaseController> FindAllControllers()
    {
        List<BaseController> result = new List<BaseController>();
        foreach(List<BaseController> list in Controllers.Values)
        {
            result.AddRange(list);
        }
        return result;
    }
}
