/// <summary>
/// Kinds of world object; undefined is listed first, so it is the default value 0.
/// </summary>
public enum WorldEventObjectType
{
    undefined,
    actor,
    prop,
    pickup,
    breakableObject,
    flyThroughObject
}
