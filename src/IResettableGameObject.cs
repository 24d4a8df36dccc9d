/// <summary>
/// Objects that ResetGameObject returns to their reset state.
/// </summary>
public interface IResettableGameObject
{
    void ResetGameObject();
}
