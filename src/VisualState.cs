/*
 * Base for visual states: rejects GameState children with a warning, seals Activate and Deactivate
 * so subclasses cannot override them, and provides transition coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VisualState : BaseState
{
    public override void AddChildState(BaseState state)
    {
        if (state is GameState)
        {
            Jets.LogWarning("You're not supposed to add a gamestate to a visualstate, returning.");
            return;
        }

        base.AddChildState(state);
    }

    public sealed override void Activate()
    {
        base.Activate();
    }

    public sealed override void Deactivate()
    {
        base.Deactivate();
    }

    public virtual IEnumerator TransitionEnter()
    {
        Jets.Log("Base::TransitionEnter!");
        // Default transitions only log and end at once, so a caller waiting on them is not held
        // up.
        yield break;
    }

    public virtual IEnumerator TransitionExit()
    {
        Jets.Log("Base::TransitionExit!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        yield break;
    }
}
