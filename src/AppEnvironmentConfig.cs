/// <summary>
/// Static settings that AppEnvironment reads during Initialize; change them before that call.
/// </summary>
public class AppEnvironmentConfig
{
    public static int TargetFps = 30;
    public static bool PreventScreenDimming = true;
    public static bool ShouldCheckGenuine = true;
}
