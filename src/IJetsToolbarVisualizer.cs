/// <summary>
/// Draws the toolbar's scene visuals, with a gizmo toggle and a disposal method.
/// </summary>
public interface IJetsToolbarVisualizer
{
    bool GizmoState { get; set; }
    void DrawToolbarSceneVisuals();
    void Dispose();
}
