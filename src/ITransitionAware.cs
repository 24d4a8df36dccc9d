/// <summary>
/// Hooks called before and after entering and leaving a transition.
/// </summary>
public interface ITransitionAware
{
    void BeforeEnterTransition();
    void AfterEnterTransition();
    void BeforeLeaveTransition();
    void AfterLeaveTransition();
}
