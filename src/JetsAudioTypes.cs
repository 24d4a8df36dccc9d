/// <summary>
/// Audio types, with undefined as the default (zero) value.
/// </summary>
public enum JetsAudioTypes
{
    undefined,
    Custom
}
