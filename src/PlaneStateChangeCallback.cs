/// <summary>
/// Airplane state change callback, given the previous state first, then the new one.
/// </summary>
public delegate void PlaneStateChangeCallback(AirplaneState oldState, AirplaneState newState);
