/// <summary>
/// Debug verbosity levels, ordered from Full at zero down to None.
/// </summary>
public enum DebugVerbose
{
    Full,
    WarningAndErrors,
    errorsAndExceptions,
    None
}
