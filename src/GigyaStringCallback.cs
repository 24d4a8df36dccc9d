/// <summary>
/// A Gigya reply that carries a text payload along with its success flag and status code.
/// </summary>
public delegate void GigyaStringCallback(bool succesfull, string statusCode, string data);
