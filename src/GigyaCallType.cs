/// <summary>
/// The kinds of Gigya request, from login to Facebook game requests.
/// </summary>
public enum GigyaCallType
{
    Login,
    Logout,
    GetFriends,
    GetHighScore,
    Save,
    Load,
    SetOptIn,
    NotifyAction,
    MakeWallPost,
    FacebookGameRequest
}
