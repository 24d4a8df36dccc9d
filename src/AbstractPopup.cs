/*
 * Base popup behaviour: Initialize resets the scale to one and stores the exit callback, Show and
 * Hide toggle the GameObject, and subclasses call ExitPopup to invoke that callback.
 */
using UnityEngine;

public abstract class AbstractPopup : MonoBehaviour
{
    /// <summary>
    /// This delegate is called when exiting the popup.
    /// </summary>
    public VoidDelegate OnExit;

    public virtual void Initialize(VoidDelegate onExitCallback)
    {
        transform.localScale = Vector3.one;
        OnExit = onExitCallback;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    protected void ExitPopup()
    {
        OnExit.Invoke();
    }
}
