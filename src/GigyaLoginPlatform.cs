/// <summary>
/// GigyaHelper.GetLoginProvider maps the loginProvider strings to these values, and gives None for
/// any other string.
/// </summary>
public enum GigyaLoginPlatform
{
    None,
    Facebook,
    GooglePlus,
    Twitter
}
