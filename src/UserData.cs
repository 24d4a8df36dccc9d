/// <summary>
/// The signed-in user: the backend's id of this user and, once signed in to Gigya, the Gigya id.
/// </summary>
public class UserData
{
    public string localUserId;
    public string gigyaId;
}
