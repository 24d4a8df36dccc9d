using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Base controller class which all controllers inherit from. Handles Pausing and debugging settings.
/// </summary>
public class BaseController : ExtendedMonoBehaviour, IPausable
{
    /// <summary> Pauseed state of the controller </summary>
    protected bool isPaused = false;
    /// <summary> Debugging mode for the controller </summary>
    protected bool isDebugMode = false;
    /// <summary> Determine whether we should automatically disable this state on pause </summary>
    protected bool disableOnPause = true;
    /// <summary> Paused state of the controller </summary>
    public bool IsPaused { get { return isPaused; } }



    #region -=-=-=-=-=-=-=-=-=-=-=-=- Public function  -=-=-=-=-=-=-=-=-=-=-=-=-

    /// <summary>
    /// Generic start function
    /// </summary>
    protected void Start() { }

    /// <summary>
    /// Hook for pausing behavior
    /// </summary>
    public void Pause()
    {
        // Unlike BaseState, there is no paused guard and no activation check: every call disables
        // the controller and runs OnPause again.
        isPaused = true;

        if (disableOnPause)
        {
            enabled = false;
        }

        // Hook for pause behavior
        OnPause();
    }

    /// <summary>
    /// Hook for resuming behavior
    /// </summary>
    public void Resume()
    {
        // Re-enables the controller on every call, even if it was never paused.
        isPaused = false;

        if (disableOnPause)
        {
            enabled = true;
        }

        // Hook for pause behavior
        OnResume();
    }

    /// <summary>
    /// Hook for pausing behavior
    /// </summary>
    protected virtual void OnPause() { }

    /// <summary>
    /// Hook for resuming behavior
    /// </summary>
    protected virtual void OnResume() { }
    #endregion
}
