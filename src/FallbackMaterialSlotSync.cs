using System;

/// <summary>
/// A texture slot copied from the original material to its fallback.
/// </summary>
[Serializable]
public class FallbackMaterialSlotSync
{
    public string sourceShaderProperty;
    public string targetShaderProperty;

    public FallbackMaterialSlotSync(string sourceShaderProperty, string targetShaderProperty)
    {
        this.sourceShaderProperty = sourceShaderProperty;
        this.targetShaderProperty = targetShaderProperty;
    }
}
