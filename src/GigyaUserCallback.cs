/// <summary>
/// A login reply that carries the user and the platform they logged in with.
/// </summary>
public delegate void GigyaUserCallback(bool succesfull, string statusCode, GigyaUser user, GigyaLoginPlatform platform);
