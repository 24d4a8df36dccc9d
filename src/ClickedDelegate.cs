/// <summary>
/// Click callback that gets one untyped argument from whoever raised the click.
/// </summary>
public delegate void ClickedDelegate(object callbackArg);
