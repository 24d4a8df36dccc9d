/*
 * Base transition holding its arguments, state data and camera, with an Initialize hook and three
 * coroutine phases that do nothing by default. The generic subclass creates arguments of type T on
 * construction. On Initialize it finds the transition quad, applies the shader and starting
 * colour, and scales the quad to cover the screen.
 */
using UnityEngine;
using System;
using System.Collections;

public class TransitionType : ITransitionType
{
    private TransitionArgs args;

    public string Name = string.Empty;

    public TransitionArgs Args { get; set; }

    public object StateData { get; set; }

    public Camera TransitionCamera { get; set; }

    public virtual string ShaderName { get { return "CYTELIX/ColorFadeTransition"; } }

    public virtual void Initialize() { }

    public virtual IEnumerator BeforeTransition()
    {
        yield break;
    }

    public virtual IEnumerator DoTransition()
    {
        yield break;
    }

    public virtual IEnumerator AfterTransition()
    {
        yield break;
    }
}

public class TransitionType<T> : TransitionType where T : TransitionArgs
{
    protected MeshFilter meshFilter;
    protected MeshRenderer meshRenderer;
    protected GameObject transitionQuad;

    public TransitionType()
    {
        // Args holds a T instance, so subclasses can cast it to their own argument type; T needs a
        // public parameterless constructor.
        Args = Activator.CreateInstance<T>();
    }

    /// <summary>
    /// Measures the quad at unit scale by projecting opposite corners of its collider bounds to
    /// screen pixels. It then scales each axis so the quad spans the screen diagonal. For a
    /// 1920x1080 screen the diagonal is about 2203 pixels, so a quad 200 pixels wide gets x scale
    /// of about 11.
    /// </summary>
    private void AdjustQuad()
    {
        transitionQuad.transform.localScale = Vector3.one;
        Vector3 pos1 = this.transitionQuad.collider.bounds.extents;
        Vector3 pos2 = TransitionCamera.WorldToScreenPoint(transitionQuad.transform.position + pos1);
        Vector3 pos3 = TransitionCamera.WorldToScreenPoint(transitionQuad.transform.position - pos1);

        var bottomPos = pos2 - pos3;
        var valueWidth = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        Vector3 newScale = new Vector3(valueWidth / bottomPos.x, valueWidth / bottomPos.y);

        transitionQuad.transform.localScale = newScale;
    }

    /// <summary>
    /// Needs a scene object named r_TransitionQuad and TransitionCamera set before the call. The
    /// quad starts in Args.Color at the From alpha.
    /// </summary>
    public override void Initialize()
    {
        transitionQuad = GameObject.Find("r_TransitionQuad");

        // The cast throws if the quad's renderer is not a MeshRenderer.
        meshRenderer = (MeshRenderer)transitionQuad.renderer;

        TransitionCamera.enabled = true;
        meshRenderer.material.shader = Shader.Find(ShaderName);
        var color = Args.Color;
        color.a = Args.From;
        meshRenderer.material.color = color;

        // Called last, because it relies on the camera that was just enabled to project the quad.
        AdjustQuad();
    }
}
