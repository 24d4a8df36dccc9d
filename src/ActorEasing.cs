/// <summary>
/// Easing choice for an actor: none, easing in, or easing out.
/// </summary>
public enum ActorEasing
{
    none,
    easeIn,
    easeOut
}
