/// <summary>
/// Analytics state with two values, Press and Use; Press is the default.
/// </summary>
public enum AnalyticState
{
    Press,
    Use
}
