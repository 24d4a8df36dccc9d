/// <summary>
/// Every method is an empty virtual that does nothing, and the communicator's field holds a
/// subclass that overrides them to forward each request. GigyaCommunicator calls one only after its
/// checks pass and, for queued requests, only when no call of that type is already pending. It then
/// waits for an On...Success or On...Failed handler, or for Update to time the call out after 10
/// seconds.
/// </summary>
public class BaseBinding
{
	public BaseBinding()
	{

	}
	
	/// <summary>
	/// InitWithKey sets its flag before this call, and nothing handles a result.
	/// </summary>
	public virtual void _gigyaInit(string applicationId)
	{
		
	}
	
	public  virtual void _gigyaAutoLogin()
	{
		
	}
	
	public  virtual void _gigyaLogin(string loginProvider, string loginTitle)
	{
		
	}
	
	public  virtual void _gigyaLogout()
	{
		
	}
	
	public  virtual void _gigyaGetFriends()
	{
		
	}
	
	public  virtual void _gigyaGetHighscores(int total, int numFriends, bool includeSelf)
	{
		
	}
	
	public  virtual void _gigyaSave(string oid, string dataType, string fieldName, string saveData)
	{
		
	}
	
	public  virtual void _gigyaLoad(string oid, string dataType, string fieldName)
	{
		
	}
	
	public  virtual void _gigyaSetOptIn(bool optin)
	{
		
	}
	
	/// <summary>
	/// SetUid calls this without queuing, so there is no callback and no time-out.
	/// </summary>
	public  virtual void _gigyaSetUid(string uid)
	{
		
	}
	
	public  virtual void _gigyaNotifyAction(string actionName)
	{
		
	}
	public virtual void _gigyaWallPost(string title, string description, string userMessage, string subtitle, string linkback, string actionLink, string mediaSrc, string mediaHref, string mediaType)
	{
		
	}
	
	public  virtual void _facebookGameRequest(string message, string receiverId, string objectID)
	{
		
	}
	
	/// <summary>
	/// The invite is queued under FacebookGameRequest, so it shares one pending slot with game
	/// requests.
	/// </summary>
	public  virtual void _facebookGameInvite(string message, string title, string objectID)
	{
		
	}

}
