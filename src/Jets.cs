/*
 * Wraps Unity's Debug logging in static methods that first check ApplicationGlobals.DebugVerbose
 * and drop the message when the current level is too low. Plain messages pass only at Full,
 * warnings at Full or WarningAndErrors, and errors and exceptions at any level other than None.
 * Each overload with a context object passes it to Unity unchanged.
 */
using System;
using UnityEngine;
public static class Jets
{
    public static void Log(object message)
    {
        // Every level except Full returns here before Unity is called.
        if (ApplicationGlobals.DebugVerbose != DebugVerbose.Full)
            return;
        Debug.Log(message);
    }
    public static void Log(object message, UnityEngine.Object context)
    {
        if (ApplicationGlobals.DebugVerbose != DebugVerbose.Full)
            return;
        Debug.Log(message, context);
    }
    public static void LogWarning(object message)
    {
        // Every level other than these two, None included, drops the warning.
        if (ApplicationGlobals.DebugVerbose != DebugVerbose.Full && ApplicationGlobals.DebugVerbose != DebugVerbose.WarningAndErrors)
            return;
        Debug.LogWarning(message);
    }
    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (ApplicationGlobals.DebugVerbose != DebugVerbose.Full && ApplicationGlobals.DebugVerbose != DebugVerbose.WarningAndErrors)
            return;
        Debug.LogWarning(message, context);
    }
    public static void LogError(object message)
    {
        // Only None is tested, so errors still log at levels that drop warnings.
        if (ApplicationGlobals.DebugVerbose == DebugVerbose.None)
            return;
        Debug.LogError(message);
    }
    public static void LogError(object message, UnityEngine.Object context)
    {
        if (ApplicationGlobals.DebugVerbose == DebugVerbose.None)
            return;
        Debug.LogError(message, context);
    }
    public static void LogException(Exception exception)
    {
        if (ApplicationGlobals.DebugVerbose == DebugVerbose.None)
            return;
        Debug.LogException(exception);
    }
    public static void LogException(Exception exception, UnityEngine.Object context)
    {
        if (ApplicationGlobals.DebugVerbose == DebugVerbose.None)
            return;
        Debug.LogException(exception, context);
    }
}
