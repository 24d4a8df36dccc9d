/// <summary>
/// Told of scene, game and visual state changes with the old state and whether the scene is new,
/// and of child state activation.
/// </summary>
public interface IStateAware
{
    void OnSceneStateChange(BaseState oldState, SceneState newState);
    void OnGameStateChange(BaseState oldState, GameState newState, bool isNewScene);
    void OnVisualStateChange(BaseState oldState, VisualState newState, bool isNewScene);
    void OnChildStateChange(BaseState state, bool activated);
}
