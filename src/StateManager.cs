/*
 * Keeps one active SceneState out of the SceneState components under this object. It also tells
 * IStateAware behaviours when the state changes. SetState by type first picks a scene state that
 * holds the requested child type. When that is a different scene state, it notifies the awares and
 * deactivates the old one. It then activates the new scene state or changes its child. The type,
 * data and preferred name last used are remembered so SwitchBack can return. Changes are refused
 * while SceneManager reports a scene initializing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StateManager : BaseManager
{
    /// <summary>
    /// Null until Startup runs, so the lookups and SetState by type need Startup first.
    /// </summary>
    private SceneState[] sceneStates;

    private SceneState currentState;

    public SceneState StartupState;
    private Type lastBaseState;
    private object lastStateData;

    public override int Order { get { return 3; } }

    public SceneState[] SceneStates
    {
        get { return sceneStates; }
    }

    public SceneState State
    {
        get { return currentState; }
    }

    public override void Startup(ManagersSystem managerSystem)
    {
        base.Startup(managerSystem);

        // The true argument includes inactive objects, so scene states on disabled children are
        // found too.
        sceneStates = GetComponentsInChildren<SceneState>(true);
        foreach (SceneState state in sceneStates)
        {
            state.StateManager = this;
            // Each scene state starts disabled; SetState enables only the one that becomes
            // current.
            state.enabled = false;
        }

        if (StartupState != null)
        {
            SetState(StartupState);
        }
    }

    public void InitializeSceneState()
    {
        // Throws if no state has been set yet.
        currentState.Initialize();
    }

    public void ActivateSceneState()
    {
        currentState.Activate();
    }

    /// <summary>
    /// Returns the name of the scene that a StateType is located in
    /// </summary>
    public string GetSceneNameByChildType(Type stateType)
    {
        // An empty preference lets GetState take the first scene state containing the type.
        SceneState state = GetState(stateType, string.Empty);
        if (state == null)
        {
            return string.Empty;
        }
        return state.MySceneName;
    }

    private SceneState GetSceneStateByName(string sceneStateName)
    {
        for(int i = 0; i < sceneStates.Length; i++)
        {
            if(sceneStates[i].name == sceneStateName)
            {
                return sceneStates[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves in order: the current scene state if its exact type matches and there is no
    /// preference; then the named preferred scene state if it contains the child type; then a scan
    /// in array order.
    /// </summary>
    private SceneState GetState(Type stateType, string preferedSceneState)
    {
        // Is the scene already set to the right state?
        if (currentState != null
            && currentState.GetType() == stateType
            && preferedSceneState == string.Empty)
        {
            return currentState;
        }

        if (preferedSceneState != string.Empty)
        {
            var searchState = GetSceneStateByName(preferedSceneState);
            if (searchState != null
                && searchState.ContainsChildType(stateType))
            {
                return searchState;
            }
            else
            {
                Jets.LogWarning("Preferred scene state '" + preferedSceneState + "' does not contain child state '" + stateType + "'");
            }
        }

        for (int i = 0; i < sceneStates.Length; i++)
        {
            // Asking for the base SceneState type matches only scene states whose runtime type is
            // exactly SceneState, not subclasses; any other type is matched against the child
            // types each scene state holds.
            if (stateType == typeof(SceneState))
            {
                if (sceneStates[i].GetType() == stateType)
                {
                    return sceneStates[i];
                }
            }
            else if (sceneStates[i].ContainsChildType(stateType))
            {
                if (preferedSceneState == string.Empty
                    || sceneStates[i].name == preferedSceneState)
                {
                    return sceneStates[i];
                }
            }
        }
        return null;
    }

    private List<IStateAware> GetStateAwares()
    {
        List<IStateAware> awares = new List<IStateAware>();
        // Finds active scene behaviours afresh on every call, so listeners need no registration.
        MonoBehaviour[] behaviours = FindObjectsOfType<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i] is IStateAware)
            {
                awares.Add(behaviours[i] as IStateAware);
            }
        }
        return awares;
    }

    public void NotifyStateChange(IState oldState, IState newState, bool isNewScene)
    {
        List<IStateAware> awares = GetStateAwares();
        if (oldState != null)
        {
            if (oldState is SceneState)
            {
                // For a scene state the remembered type is its current child's type, so SwitchBack
                // returns to that child rather than to the scene state.
                lastBaseState = ((SceneState)oldState).CurrentChild.GetType();
            }
            else
            {
                lastBaseState = oldState.GetType();
            }
            // The cast requires every IState passed here to derive from BaseState.
            lastStateData = ((BaseState)oldState).StateData;
        }

        for (int i = 0; i < awares.Count; i++)
        {
            // The states involved in the change are not told about themselves.
            if (awares[i] == oldState || awares[i] == newState)
            {
                continue;
            }
            // The event sent depends on the kind of the new state. A new state of any other kind
            // notifies nobody.
            if (newState is SceneState)
            {
                awares[i].OnSceneStateChange((BaseState)oldState, (SceneState)newState);
            }
            else if (newState is GameState)
            {
                awares[i].OnGameStateChange((BaseState)oldState, (GameState)newState, isNewScene);
            }
            else if (newState is VisualState)
            {
                awares[i].OnVisualStateChange((BaseState)oldState, (VisualState)newState, isNewScene);
            }
        }
    }

    public void NotifyChildStateChange(VisualState state, bool activated)
    {
        List<IStateAware> awares = GetStateAwares();
        for (int i = 0; i < awares.Count; i++)
        {
            awares[i].OnChildStateChange(state, activated);
        }
    }

    public void SwitchBack()
    {
        if(lastBaseState == null)
        {
            Jets.LogWarning("Previous base state is null, could not switch back");
            return;
        }
        // Inside SetState by type, the remembered values change only when the scene state object
        // changes, because NotifyStateChange is called only then.
        SetState(lastBaseState, lastStateData, lastPreferedSceneState);
    }

    public void SetStateWithData<T>(object stateData, string sceneStateId = "")
    {
        SetState(typeof(T), stateData, sceneStateId);
    }

    public void SetStateWithData(Type newStateType, object stateData, string sceneStateId = "")
    {
        SetState(newStateType, stateData, sceneStateId);
    }

    public void SetState<T>(string sceneStateId)
    {
        SetState(typeof(T), null, sceneStateId);
    }

    public void SetState<T>()
    {
        SetState(typeof(T), null, string.Empty);
    }

    public void SetState(Type newStateType)
    {
        SetState(newStateType, null, string.Empty);
    }

    string lastPreferedSceneState = string.Empty;
    public void SetState(Type newStateType, object stateData, string preferedSceneState)
    {
        // ManagerSystem comes from the BaseManager base; the state change is dropped, not queued,
        // while a scene initializes.
        bool inTransition = ManagerSystem.Get<SceneManager>().InitializingScene;
        if (inTransition)
        {
            Jets.LogWarning("Trying to set a state during scene loading... returning");
            return;
        }

        // Set dis state
        var state = GetState(newStateType, preferedSceneState);
        if (state == null)
        {
            Jets.LogError("Could not find a scene state containing stateType '" + newStateType + "', returning");
            return;
        }
        
        // Taken before currentState is replaced, so FirstRun is set only on the very first state.
        var firstRun = currentState == null;

        // New state?
        if(currentState != state)
        {
            NotifyStateChange(currentState, state, true);
            if (currentState != null)
            {
                currentState.Deactivate();
                currentState.enabled = false;
            }
        }

        // Recorded for ReloadState and SwitchBack, even when the scene state does not change.
        lastPreferedSceneState = preferedSceneState;
        currentState = state;
        if(firstRun)
        {
            currentState.FirstRun = true;
        }
        if (currentState != null)
        {
            currentState.enabled = true;
            // Asking for SceneState itself activates the scene state with the data. An already
            // activated scene state switches its child. Otherwise the scene state is activated
            // straight into the requested child.
            if (newStateType == typeof(SceneState))
            {
                currentState.Activate(stateData);
            }
            else if (currentState.Activated)
            {
                currentState.ChangeChildState(newStateType, stateData, false);
            }
            else
            {
                currentState.Activate(newStateType, stateData);
            }
        }
        else
        {
            Jets.LogError("Could not find the new state: " + newStateType);
        }
    }

    /// <summary>
    /// Unlike SetState by type, this skips the scene-loading check and GetState, and activates with
    /// no state data.
    /// </summary>
    public void SetState(SceneState newState)
    {
        // New state?
        if (currentState != newState)
        {
            NotifyStateChange(currentState, newState, true);
            if (currentState != null)
            {
                Jets.Log("Deactivating old scene state...");
                currentState.Deactivate();
                currentState.enabled = false;
            }
        }

        if (currentState == null)
        {
            // Only the first scene state ever set is flagged FirstRun.
            newState.FirstRun = true;
        }
        currentState = newState;
        currentState.enabled = true;

        currentState.Activate();
    }

    public void ReloadState()
    {
        if (currentState == null)
        {
            Jets.LogWarning("Could not find a current state, are we debugging? Reloading level");
            return;
        }
        
        // Deactivated here because SetState, finding the same scene state, neither notifies nor
        // deactivates it again.
        currentState.Deactivate();
        // Re-enters with the scene state's own type, its current data and the preference last
        // used.
        SetState(currentState.GetType(), currentState.StateData, this.lastPreferedSceneState);
    }

    public override void Pause()
    {
        
    }

    public override void Resume()
    {
        
    }

    public override void Shutdown()
    {
        
    }


    /// <summary>
    /// Same full-scene scan as GetStateAwares, for the GUI listener interface.
    /// </summary>
    public List<IGuiStateAware> GetGuiStateAwares()
    {
        List<IGuiStateAware> awares = new List<IGuiStateAware>();
        MonoBehaviour[] behaviours = FindObjectsOfType<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i] is IGuiStateAware)
            {
                awares.Add(behaviours[i] as IGuiStateAware);
            }
        }
        return awares;
    }

    public void NotifyGuiStateVisibility(GuiState guiState, bool visible)
    {
        List<IGuiStateAware> awares = GetGuiStateAwares();
        foreach (var aware in awares)
        {
            aware.OnGuiStateVisibilityChange(guiState, visible);
        }
    }
}
