/*
 * Serializable data for screen transitions. Named TransitionData entries pair a transition type
 * name with its arguments. Presets name an enter transition, a leave transition and a load type.
 * Load types add an action and its argument, and per-scene-state lists map a destination scene
 * state to a preset. Concrete transitions fade a quad's alpha or drive an iris radius on its
 * shader, and LoadSceneAction loads a level in the background.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

[Serializable]
public class TransitionData
{
    [SerializeField]
    public TransitionArgs TransitionArgs;

    [SerializeField]
    public string Name = "TransitionName";
        
    /// <summary>
    /// Defaults to the NullTransition type name, whose behaviour is the base class's empty phases.
    /// </summary>
    [SerializeField]
    public TransitionTypeExposedType TransitionType = new TransitionTypeExposedType()
    {
        TypeString = typeof(NullTransition).ToString(),
    };
}

[Serializable]
public class TransitionPreset
{
    public string Name = "TransitionPreset";

    public string EnterTransition;
    public string LeaveTransition;

    /// <summary>
    /// Holds the name of a TransitionLoadType.
    /// </summary>
    public string TransitionLoadType = "None";
}

public abstract class TransitionAction
{
    public string ActionArg { get; set; }

    public abstract IEnumerator DoAction();
}

public class LoadSceneAction : TransitionAction
{
    public override IEnumerator DoAction()
    {
        // ActionArg is the level name; the coroutine resumes once the asynchronous load completes.
        yield return Application.LoadLevelAsync(ActionArg);
    }
}

[Serializable]
public class TransitionLoadType
{
    public string Name = "TransitionLoadType";

    public string EnterTransition;
    public string TransitionAction;
    public string TransitionActionArg;
    public string LeaveTransition;
}

[Serializable]
public class SceneStateTransitions
{
    /// <summary>
    /// Holds the name of the source scene state.
    /// </summary>
    public string SceneState;

    public List<SceneStateTransition> Transitions;
}

[Serializable]
public class SceneStateTransition
{
    public string ToSceneState;

    public string TransitionPreset;
}

[Serializable]
public class ExampleTransitionArgs : TransitionArgs
{
    public int Lol;
}

public class NullTransition : TransitionType<TransitionArgs>
{
}

public class FadeColorTransition : TransitionType<ExampleTransitionArgs>
{

    /// <summary>
    /// Reading renderer.material gives this renderer its own material instance, so the alpha change
    /// does not touch the shared asset.
    /// </summary>
    private void SetAlpha(float newAlpha)
    {
        Color color = meshRenderer.material.color;
        color.a = newAlpha;
        meshRenderer.material.color = color;
    }

    public override IEnumerator BeforeTransition()
    {
        yield break;
    }

    public override IEnumerator DoTransition()
    {
        // Uses real time, so the fade runs at the same speed whatever the time scale is.
        var targetTime = Time.realtimeSinceStartup + Args.Duration;
        while (Time.realtimeSinceStartup < targetTime)
        {
            var time = targetTime - Time.realtimeSinceStartup;
            // Progress is elapsed time over Duration: with Duration 2 and 0.5 left, (2 - 0.5) / 2
            // = 0.75, so alpha is 75% of the way from From to To. With Duration 0 or less the loop
            // body never runs.
            float newAlpha = Mathf.Lerp(Args.From, Args.To, (Args.Duration - time) / Args.Duration);
            SetAlpha(newAlpha);
            yield return null;
        }
    }

    public override IEnumerator AfterTransition()
    {
        yield break;
    }
}

public class IrisTransition : TransitionType<TransitionArgs>
{

    public override string ShaderName
    {
        get { return "CYTELIX/IrisTransition"; }
    }

    public override void Initialize()
    {
        base.Initialize();
        // The base Initialize sets up the quad and material first; the radius then starts at From.
        SetRadius(Args.From);
    }

    private void SetRadius(float newRadius)
    {
        // Sets the _Radius float on the iris shader's material.
        meshRenderer.material.SetFloat("_Radius", newRadius);
    }

    public override IEnumerator DoTransition()
    {
        var targetTime = Time.realtimeSinceStartup + Args.Duration;
        while (Time.realtimeSinceStartup < targetTime)
        {
            var time = targetTime - Time.realtimeSinceStartup;
            float newRadius = Mathf.Lerp(Args.From, Args.To, (Args.Duration - time) / Args.Duration);
            SetRadius(newRadius);
            yield return null;
        }
    }
}
