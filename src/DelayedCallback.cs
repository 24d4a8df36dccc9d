/*
 * A base component that stores one click callback, either a parameterless UnityAction or a typed
 * delegate with its argument, and runs it in a coroutine after an optional delay. Subclasses call
 * InvokeDelayedCallback once their own feedback has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System;

public class DelayedCallback : MonoBehaviour {

    protected float invokeCallbackDelay = 0;
    protected bool playButtonSound = false;
    protected string soundKey = "DefaultButtonSound";

    //UnityAction callbacks called add TRef arg and UnityAction make no args but we cant store these << so using two.
    private UnityAction unityAction;
    private Delegate genAction;
    private object genArg;
    private Type genArgType;

    public void SetButtonAudio(string key = "DefaultButtonSound", bool playSound = true)
    {
        soundKey = key;
        playButtonSound = playSound;
    }

    public void SetCallback(UnityAction action)
    {
        unityAction = action;
    }

    /// <summary>
    /// The typed delegate and its argument are kept as Delegate and object, because the fields
    /// cannot be generic.
    /// </summary>
    public void SetCallback<T>(UIEvent<T> action, T arg)
    {
        genAction = action;
        genArg = arg;
        genArgType = typeof(T);
    }

    protected void InvokeDelayedCallback()
    {
        StartCoroutine(WaitAndInvokeAction());         
    }

    IEnumerator WaitAndInvokeAction()
    {
        if (invokeCallbackDelay > 0f)
        {
            yield return new WaitForSeconds(invokeCallbackDelay);
        }

        // The UnityAction takes precedence when both are set. The typed delegate runs only with a
        // non-null argument.
        if (unityAction != null)
        {
            unityAction();
        }
        else if (genAction != null && genArg != null && genArgType != null)
        {
            try
            {
                // Exceptions from the invoked delegate are logged and swallowed, so they do not
                // escape the coroutine.
                genAction.DynamicInvoke(new object[] { genArg });
            }
            catch (Exception e)
            {
                Jets.LogError(e.Message + "\n" + e.StackTrace);
            }
        }
    }

}
