/// <summary>
/// Told when a GuiState is shown or hidden.
/// </summary>
public interface IGuiStateAware
{
    void OnGuiStateVisibilityChange(GuiState state, bool visible);
}
