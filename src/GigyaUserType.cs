/// <summary>
/// CreateUserFromHash sets self only when isSelf is true, and friend otherwise.
/// </summary>
public enum GigyaUserType
{
    self,
    friend
}
