/// <summary>
/// Declares no named values, so a WeatherType field simply defaults to 0.
/// </summary>
public enum WeatherType
{
}
