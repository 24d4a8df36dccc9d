/// <summary>
/// Environment type with a single member, normalIndoor, which is the default value.
/// </summary>
public enum EnvironmentType
{
    normalIndoor
}
