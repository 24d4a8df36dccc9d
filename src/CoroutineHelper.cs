/*
 * Runs coroutine bodies step by step so that exceptions thrown inside them are logged instead of
 * ending the iteration, and provides a wait that polls the frame clock. RunSaveCoroutine and
 * SendMessageSynced both drive an IEnumerator by hand: each MoveNext call sits inside try/catch,
 * and the current value is yielded back outside it. SendMessageSynced first finds a method on a
 * MonoBehaviour by name through reflection, then either steps it as a coroutine or calls it once.
 * The returned enumerators do nothing until something iterates them.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using System;

public class MyClass : YieldInstruction {
    public MyClass(float seconds) {
    }
}

public static class CoroutineHelper {
    public static IEnumerator WaitForSeconds(float delay) {
        // Yields once per frame until the scaled game clock reaches the target, e.g. Time.time 10
        // and delay 2 give a target of 12. A zero or negative delay ends on the first step.
        float targetTime = Time.time + delay;
        while (Time.time < targetTime) {
            yield return null;
        }
    }

    /// <summary>
    /// Save coroutine with try-catch clause.
    /// </summary>
    public static IEnumerator RunSaveCoroutine(IEnumerator enumerator) {
        // This holds the value of the current step only, or null when the step threw.
        object returnValue = null;

        while (true) {
            // C# does not allow a yield return inside a try block that has a catch clause, so only
            // MoveNext and Current are guarded and the yield comes after the block.
            try {
                // Resetting here means a step that throws yields null rather than repeating the
                // previous step's value.
                returnValue = null;
                if (!enumerator.MoveNext())
                    break;
                returnValue = enumerator.Current;
            } catch (Exception e) {
                Jets.LogError("Exception caught when executing delegate '" + enumerator.GetType() + "', Message=" + e.Message + e.StackTrace);
            }

            // After a caught exception the loop still yields and then calls MoveNext again.
            yield return returnValue;
        }
    }

    /// <summary>
    /// Start a coroutine in a frame-synchronized way by MonoBehaviour and method
    /// name.
    /// </summary>
    /// <returns>The MonoBehaviours coroutine.</returns>
    ///
    /// <param name="monoBehaviour">Mono behaviour.</param>
    /// <param name="methodName">Method name.</param>
    /// <param name="notifyMissingMethods">If set to <c>true</c> notify missing
    /// methods.</param>
    public static IEnumerator SendMessageSynced(MonoBehaviour monoBehaviour, string methodName, bool notifyMissingMethods = false) {
        if (monoBehaviour == null) {
            Jets.LogError("SendMessageSynced Error: monoBehaviour == null");
            yield break;
        }
        Type monoType = monoBehaviour.GetType();
        // Casting int.MaxValue sets every BindingFlags bit, so public, non-public, static and
        // instance methods are all searched.
        MethodInfo[] infos = monoType.GetMethods((BindingFlags)int.MaxValue);
        // Array.Find returns the first method with a matching name, so with overloads only that
        // first one is used.
        MethodInfo routine = Array.Find(infos, (item => item.Name == methodName));
        if (routine == null) {
            if (notifyMissingMethods) {
                string availableMethods = string.Empty;
                foreach (MethodInfo info in infos)
                    availableMethods += "\t" + info.Name + " [" + info.ReturnType.Name + "]\n";
                Jets.LogWarning("SendMessageSynced Error: routine " + methodName + " could not be found @" + monoBehaviour + " [" + infos.Length + "]\n" + availableMethods);
            }
            yield break;
        }
        if (routine.ReturnType == typeof(IEnumerator)) {
            // Binding needs a parameterless instance method whose signature matches IEnumDelegate.
            Delegate del = Delegate.CreateDelegate(typeof(IEnumDelegate), monoBehaviour, methodName);
            if (del == null) {
                Jets.LogError("SendMessageSynced Error: Delegate could not be created...");
                yield break;
            }
            IEnumerator enumerator = (del as IEnumDelegate)();
            object returnValue = null;
            while (true) {
                try {
                    returnValue = null;
                    if (!enumerator.MoveNext())
                        break;
                    returnValue = enumerator.Current;
                } catch (Exception e) {
                    Jets.LogError(e.Message + e.StackTrace);
                }

                yield return returnValue;
            }
        } else if (routine.ReturnType == typeof(void)) {
            // A void method runs once, synchronously, and the coroutine then ends.
            Delegate del = Delegate.CreateDelegate(typeof(VoidDelegate), monoBehaviour, methodName);
            if (del != null) {
                try {
                    (del as VoidDelegate)();
                } catch (Exception e) {
                    Jets.LogError(e.Message + e.StackTrace);
                }
                yield break;
            }
        } else
            Jets.LogError("SendMessageSynced Error: The return-type appears not be an 'void' nor 'IEnumerator': " + routine.ReturnType.FullName);
    }

    /// <summary>
    /// These parameterless signatures limit the methods that SendMessageSynced can bind.
    /// </summary>
    private delegate IEnumerator IEnumDelegate();

    private delegate void VoidDelegate();
}
