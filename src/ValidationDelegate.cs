/// <summary>
/// Callback that reports whether a validation succeeded, with a message about the outcome.
/// </summary>
public delegate void ValidationDelegate(bool succesfull, string message);
