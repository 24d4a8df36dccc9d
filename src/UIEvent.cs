/// <summary>
/// Generic UI callback with one argument, whose type each use fixes.
/// </summary>
public delegate void UIEvent<T>(T arg);
