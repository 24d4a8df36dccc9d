/*
 * Reacts to backend connectivity events. Startup subscribes to the backend's invalid-server-status
 * event so that it opens a status popup. GoOffline switches user data to offline mode, returns to
 * the main menu, logs out the social account and closes the current popup, in that order.
 */
using UnityEngine;
using BackendCommunication;

public class NetworkActivityManager : BaseManager
{

	private BackendManager backendManager;
	private StateManager stateManager;

	public NetworkActivityManager()
	{
        // default constructor
	}

	public override void Startup(ManagersSystem managerSystem)
	{
		base.Startup(managerSystem);

		// Managers are looked up here rather than in the constructor, because the manager system
		// is only available at startup.
		backendManager = managerSystem.Get<BackendManager>();
		stateManager = managerSystem.Get<StateManager>();
		if (backendManager != null)
		{
			backendManager.OnServerStatusInvalid += OnServerStatusInvalid;
		} else
		{
			Debug.LogError("Startup backendManager null!");
		}
	}

	void OnServerStatusInvalid(BackendManager.VersionsState serverState)
	{
		ServerStatusPopup.Open(serverState);
	}

	internal void GoOffline()
	{
		UserDataManager userManager = ManagerSystem.Get<UserDataManager>();
		if (userManager != null)
		{
			// Offline mode is set before the state change, so the main menu starts in offline
			// mode.
			userManager.GoToOfflineMode();
		}

		StateManager sm = ManagerSystem.Get<StateManager>();
		if (sm != null)
		{
			sm.SetState<MainMenuState>();
		}

		GigyaCommunicator userComm = sm.ManagerSystem.Get<GigyaCommunicator>();
		if (userComm != null)
		{
            userComm.Logout(null);
		}

		BasePopup.CloseCurrent(string.Empty);
	}

	public override void Pause()
	{
        
	}

	public override void Resume()
	{
        
	}

	public override void Shutdown()
	{
        
	}
}
