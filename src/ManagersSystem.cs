/*
 * Holds the BaseManager components on this object and its children, registered by concrete type.
 * Awake keeps only the first instance, registers the managers and sorts them with BaseManager's
 * own comparison. Start then runs Startup in that order on those marked AutoStart. The Pause key
 * toggles pause on every IPausable behaviour and then on each sorted manager, and application quit
 * calls Shutdown on each sorted manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SceneManager))]
[RequireComponent(typeof(StateManager))]
[AddComponentMenu("Scripts/Managers")]
public class ManagersSystem : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys its own object before registering
    /// anything.
    /// </summary>
    private static ManagersSystem instance;

    /// <summary>
    /// Keyed by runtime type, so two managers of the same concrete type under this object make Add
    /// throw in Awake.
    /// </summary>
    private Dictionary<Type, BaseManager> managers = new Dictionary<Type, BaseManager>();
    /// <summary>
    /// Filled only in Awake, so a manager added later by Get&lt;T&gt; is not here and Pause, Resume
    /// and Shutdown skip it.
    /// </summary>
    private List<BaseManager> sortedManagers;

    private MonoBehaviour[] pausedMonoBehaviours;
    private bool isPaused;

    public BaseManager Get(Type type)
    {
        // Throws KeyNotFoundException for an unregistered type; unlike Get<T>, it adds nothing.
        return managers[type];
    }

    public T Get<T>() where T : BaseManager
    {
        T ret;
        // A missing manager is added as a component and started at once, whatever its AutoStart
        // value.
        if (!managers.ContainsKey(typeof(T)))
        {
            Jets.LogWarning("Manager of type '" + typeof(T) + "' could not be found, adding manager JIT. Please add it to the managersystem's prefab.");
            ret = gameObject.AddComponent<T>();
            managers.Add(typeof(T), ret);
            ret.Startup(this);
        }
        else
        {
            // The lookup is by exact type, so asking for a base class of a registered manager
            // takes the branch above instead.
            ret = managers[typeof(T)] as T;
        }
        return ret;
    }

    void Awake()
    {
        if (instance != null)
        {
            Jets.LogError("INSTANCE ALREADY EXISTS, DESTROYING THIS ONE", gameObject);
            Destroy(gameObject);
            return;
        }

        instance = this;

        var localManagers = GetComponentsInChildren<BaseManager>();
        for(int i = 0; i < localManagers.Length; i++)
        {
            managers.Add(localManagers[i].GetType(), localManagers[i]);
        }
        sortedManagers = new List<BaseManager>(managers.Values);
        sortedManagers.Sort();
    }

    void Update()
    {
        // Acts on key release, so one press makes exactly one toggle.
        if (Input.GetKeyUp(KeyCode.Pause))
        {
            TogglePause(!isPaused);
        }
    }

    void Start()
    {
        Startup();
    }

    private void Startup()
    {
        foreach (var manager in sortedManagers)
        {
            if (manager.AutoStart)
            {
                manager.Startup(this);
            }
            else
            {
                Jets.Log("[" + manager.Order + "] Autostart disabled for manager: " + manager.GetType().Name + ".");
            }
        }
    }

    void TogglePause(bool pause)
    {
        // Pausing always rescans the scene. Resuming reuses the list captured at pause, so
        // behaviours created while paused are not resumed.
        if (pause || pausedMonoBehaviours == null)
        {
            pausedMonoBehaviours = FindObjectsOfType<MonoBehaviour>();
        }

        for (int i = 0; i < pausedMonoBehaviours.Length; i++)
        {
            // Skips entries destroyed since the list was captured; Unity's overloaded equality
            // reports them as null.
            if (pausedMonoBehaviours[i] == null)
            {
                continue;
            }

            if (pausedMonoBehaviours[i] is IPausable)
            {
                // Each call is wrapped so that one failing behaviour does not stop the rest from
                // pausing or resuming.
                try
                {
                    if (pause)
                    {
                        (pausedMonoBehaviours[i] as IPausable).Pause();
                    }
                    else
                    {
                        (pausedMonoBehaviours[i] as IPausable).Resume();
                    }
                }
                catch (Exception ex)
                {
                    Jets.Log("Exception caught when executing Pause/Resume on an IPausable! Ex=" + ex, pausedMonoBehaviours[i]);
                }
            }
        }

        foreach (var manager in sortedManagers)
        {
            try
            {
                if (pause)
                {
                    manager.Pause();

                }
                else
                {
                    manager.Resume();
                }
            }
            catch (Exception ex)
            {
                Jets.Log("Exception caught when executing Pause/Resume on a manager(" + manager + ")! Ex=" + ex, manager);
            }
        }

        // Updated only after all behaviours and managers have been called.
        isPaused = pause;
    }

    public void Pause()
    {
        TogglePause(true);
    }

    public void Resume()
    {
        TogglePause(false);
    }

    void Shutdown()
    {
        foreach (var manager in sortedManagers)
        {
            manager.Shutdown();
        }
    }

    void OnApplicationQuit()
    {
        Shutdown();
    }
}
