/*
 * A transition set up by its arguments, camera and state data, and run as coroutine phases before,
 * during and after the transition.
 */
using System.Collections;
using UnityEngine;

public interface ITransitionType
{
    TransitionArgs Args { get; set; }
    Camera TransitionCamera { get; set; }
    object StateData { get; set; }
    void Initialize();
    IEnumerator BeforeTransition();
    IEnumerator DoTransition();
    IEnumerator AfterTransition();
}
