/// <summary>
/// Reports a Gigya call's success together with its returned status code.
/// </summary>
public delegate void GigyaCallback(bool succesfull, string statusCode);
