/// <summary>
/// Actor classification whose only member, undefined, is zero and so the default.
/// </summary>
public enum ActorClassification
{
    undefined
}
