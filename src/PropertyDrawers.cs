using UnityEngine;

public class ListAttribute : PropertyAttribute
{
    public bool showButtons = true;
    public bool showSize = true;
    public bool showListLabel = true;
    public bool showElementLabels = true;
}

/// <summary>
/// Marks a field for a scene-name drawer. enableOnly defaults to true.
/// </summary>
public class SceneNameAttribute : PropertyAttribute
{
    public int selectedValue = 0;
    public bool enableOnly = true;

    public SceneNameAttribute(bool enableOnly = true)
    {
        this.enableOnly = enableOnly;
    }
}
