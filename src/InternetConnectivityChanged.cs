/// <summary>
/// Reports whether the internet is reachable after a connectivity change.
/// </summary>
public delegate void InternetConnectivityChanged(bool reachable);
