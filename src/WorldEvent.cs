/// <summary>
/// Generic one-argument callback: a handler receives a single value of type T and returns nothing.
/// </summary>
public delegate void WorldEvent<T>(T arg);
