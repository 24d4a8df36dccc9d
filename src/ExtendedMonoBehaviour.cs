/*
 * Keeps a component disabled from Awake until it is marked initialized: at once when no
 * SceneManager exists, or later when the SceneManager's batch sets Initialized to true. The
 * SceneManager reference is static, so it is looked up once and shared by every subclass instance.
 */
using UnityEngine;
using System.Reflection;

public abstract class ExtendedMonoBehaviour : MonoBehaviour
{
    private bool _initialized;
    public bool Initialized
    {
        get { return _initialized; }
        set 
        {
            if (value && _initialized)
                Jets.LogWarning(this + " is being initialized twice!");

            // Tying enabled to the flag stops Update and similar callbacks before initialization;
            // enabled is set first, so the OnEnable that Unity runs for it still sees the old flag
            // value.
            enabled = value;
            _initialized = value;
        }
    }

    protected GameObject myGameObject;
    protected Transform myTranform;

    protected ExtendedMonoBehaviour() { }

    public virtual void Awake()
    {
        Initialized = false;

        myGameObject = gameObject;
        myTranform = transform;

        if (!sceneManager)
            sceneManager = (SceneManager)FindObjectOfType(typeof(SceneManager));

        if (sceneManager)
            sceneManager.AddExtendedBehaviour(this);
        else
            Initialized = true;
    }

    public virtual void OnEnableExtended() { }
    public virtual void OnDisableExtended() { }

    public bool OverridesMethod(string method)
    {
        MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance 
            | BindingFlags.Public | BindingFlags.NonPublic);

        if(info == null)
        {
            Jets.Log(this + " doesn't have method " + method + " implemented");
            return false;
        }

        return info.DeclaringType != typeof(ExtendedMonoBehaviour);
    }

    public void OnEnable()
    {
        if (!_initialized)
            return;

        OnEnableExtended();
    }

    public void OnDisable()
    {
        if (!_initialized)
            return;

        OnDisableExtended();
    }

    private static SceneManager sceneManager;
}
