/// <summary>
/// Its only named value, undefined, is 0 and this type's default.
/// </summary>
public enum PropClassification
{
    undefined
}
