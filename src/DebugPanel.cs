/*
 * Hidden developer overlay that survives scene loads and opens after a run of taps in the
 * top-right corner. Update counts consecutive mouse or touch releases there and toggles
 * tapCountReached, and OnGUI draws the IMGUI panel only while that flag is set. Start caches the
 * user, indoors and notification components, and the buttons call into them and into
 * BackendManager, RateThisAppGuiState and the main menu state. They reset data, unlock content,
 * fire test notifications and create fake flights or messages. While showIndoorsDebugging is on,
 * an indoors sub-view replaces the lower buttons.
 */
using UnityEngine;

public class DebugPanel : MonoBehaviour
{
    private int tapCount;
    private bool tapCountReached;
    /// <summary>
    /// Side of the square hot corner in pixels, one third of the screen width when the component is
    /// created; a 1080-pixel-wide screen gives 360.
    /// </summary>
    private int tapSize = Screen.width / 3;
    /// <summary>
    /// The check is strictly greater, so six taps in a row are needed to toggle the panel.
    /// </summary>
    private int maxTapCount = 5;

    private IndoorsCommunicator indoorsComm;
    private string testForZone = "GateZone";
    private bool showIndoorsDebugging;

    private UserDataManager usermanager;
    private LocalNotificationHelper localNotification;
    private UIDInfoGUI infoGui;
    private StateManager statemanager;

    // Use this for initialization
    void Start()
    {
        // Keeps the panel across scene loads; the references below are looked up only here, once.
        DontDestroyOnLoad(gameObject);

        usermanager = FindObjectOfType<UserDataManager>();
        indoorsComm = FindObjectOfType<IndoorsCommunicator>();
        localNotification = FindObjectOfType<LocalNotificationHelper>();
        infoGui = GetComponent<UIDInfoGUI>();
    }

    void Update()
    { 
        if (Input.GetMouseButtonUp(0))
        {
            // Input.mousePosition has its origin at the bottom-left, so these two tests pick the
            // top-right tapSize by tapSize square.
            if (Input.mousePosition.x > Screen.width - tapSize)
            {
                if (Input.mousePosition.y > Screen.height - tapSize)
                {
                    tapCount++;
                    if (tapCount > maxTapCount)
                    {
                        // The same gesture closes the panel again, and the counter restarts at
                        // zero after each toggle.
                        tapCountReached = !tapCountReached;
                        tapCount = 0;
                    }
                    return;
                }
            }

            // Any release outside the corner breaks the run, so the taps must be consecutive.
            tapCount = 0;
        }
    }

    void OnGUI()
    {
        if (!tapCountReached)
            return;

        GUILayout.BeginArea(new Rect(50, 50, Screen.width - 100, Screen.height - 100));

        GUILayout.BeginVertical();

        // These change the current shared GUI skin, so the larger, stretched buttons also apply to
        // later IMGUI drawing that uses that skin.
        GUI.skin.button.fontSize = 20;
        GUI.skin.button.stretchHeight = true;

        if (GUILayout.Button("Close Window"))
        {
            tapCountReached = false;
        }

        if (GUILayout.Button("PlayerPrefs.DeleteAll"))
        {
            PlayerPrefs.DeleteAll();
        }

        if (GUILayout.Button("Clear Progression"))
        {
            usermanager.ClearUserProgression();
        }

        // The label doubles as a status readout and is rebuilt from the communicator's values on
        // each OnGUI pass.
        if (GUILayout.Button("Indoors IsConnected=" + indoorsComm.IsConnected+ " Paused="+indoorsComm.LocalizationPaused+ " Bluetooth="+indoorsComm.Bluetooth))
        {
            showIndoorsDebugging = !showIndoorsDebugging;
        }

        // The early return has to close the vertical group and the area itself, because GUILayout
        // begin and end calls must pair up on every pass.
        if (showIndoorsDebugging)
        {
            IndoorsDebugs();
            GUILayout.EndVertical();
            GUILayout.EndArea();
            return;
        }

        if (GUILayout.Button("Toggle Mission Unlock"))
        {
            usermanager.DebugToggleUnlockMissions();
        }

        if (GUILayout.Button("Toggle Powerup Unlock"))
        {
            usermanager.DebugToggleUnlockPowerups();
        }

        GUILayout.BeginHorizontal();

        if (GUILayout.Button("test notification"))
        {
            localNotification.TestNotification(10);
        }

        if (GUILayout.Button("Initial notification"))
        {
            localNotification.TestNotificationInitial(10);
        }

        if (GUILayout.Button("Reminder notification"))
        {
            localNotification.TestNotificationOneHour(10);
        }

        GUILayout.EndHorizontal();     

        // This toggle appears only when a UIDInfoGUI sits on the same GameObject.
        if (infoGui != null && GUILayout.Button("Toggle Uid window"))
        {
            infoGui.showPanel = !infoGui.showPanel;
        }

        if (GUILayout.Button("Open Rate-This-App window (wait for delay)"))
        {
            var rateapp = FindObjectOfType<RateThisAppGuiState>();
            if(rateapp != null)
                rateapp.DirectOpen();
        }

        if(GUILayout.Button("Reset 'Rate-This-App' count"))
        {
            RateThisAppGuiState.ResetKeys();
        }

        if(GUILayout.Button("Goto Play/Appstore test"))
        {
            RateThisAppGuiState.GotoPlayAppstore();
        }

		if (GUILayout.Button ("Goto Play/Appstore test")) {
			RateThisAppGuiState.GotoPlayAppstore ();
		}

        // The flight and indoors test buttons appear only while the main menu state exists.
        if (GameplayAccesPoint.Instance.mainMenuState != null)
        {
            if (GUILayout.Button("Create flight in db"))
            {
                BackendManager backend = FindObjectOfType<BackendManager>();
                if (backend != null)
                    backend.AddFlightToBackend(usermanager.currentUser.localUserId, "London", 2, null, false);
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("1a) Create fake new Flights"))
            {
                GameplayAccesPoint.Instance.mainMenuState.flightFlowHandler.DebugGenData(FlightDataStatus.New);
            }

            if (GUILayout.Button("1b) Create fake read Flights"))
            {
                GameplayAccesPoint.Instance.mainMenuState.flightFlowHandler.DebugGenData(FlightDataStatus.Read);
            }

            if (GUILayout.Button("2) Connect Indoors"))
            {
                // Sets the connection flag directly rather than going through InitIndoors or
                // StartIndoors.
                FindObjectOfType<IndoorsCommunicator>().IsConnected = true;
            }

            if (GUILayout.Button("2) Indoors return fake zone"))
            {
                FindObjectOfType<IndoorsCommunicator>().returnFakeZone = true;
            }

            GUILayout.EndHorizontal();
        }

        if (GUILayout.Button("Add messages"))
        {
            CreateFakeMessages();
        }

        GUILayout.EndVertical();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws inside the caller's vertical group and opens and closes only its own horizontal row,
    /// so OnGUI still owns closing the group and the area.
    /// </summary>
    void IndoorsDebugs()
    {
        GUI.skin.box.fontSize = 20;
        GUI.skin.textField.fontSize = 20;

        GUILayout.BeginHorizontal();

        if(GUILayout.Button("Init"))
        {
            indoorsComm.InitIndoors();
        }

        if (GUILayout.Button("Start"))
        {
            indoorsComm.StartIndoors();
        }

        if (GUILayout.Button("Pause"))
        {
            indoorsComm.PauseIndoors();
        }

        if (GUILayout.Button("Stop"))
        {
            indoorsComm.StopIndoors();
        }

        GUILayout.EndHorizontal();

        if (GUILayout.Button("Bluetooth=" + indoorsComm.Bluetooth))
        {
            indoorsComm.Bluetooth = !indoorsComm.Bluetooth;
        }

        testForZone = GUILayout.TextField(testForZone, GUILayout.Height(50));

        if(GUILayout.Button("Test for zone "+testForZone))
        {            
            indoorsComm.IsInZone(testForZone);
        }

        GUILayout.Box("Currently in zones: \n" + indoorsComm.currentZonesCombined);

        GUILayout.Box("Logs: \n" + indoorsComm.logs, GUILayout.ExpandHeight(true));
    }

	/// <summary>
	/// Sends four canned reward and challenge messages to a receiver id that must already be stored
	/// in PlayerPrefs under tmp_messages_receiver_id; without that key it logs a warning and sends
	/// nothing.
	/// </summary>
	void CreateFakeMessages()
	{
		if(!PlayerPrefs.HasKey("tmp_messages_receiver_id")){
			Jets.LogWarning("FAIL! The temporary stored receiver_id is not available! Please make a 'GetReceiverIDByHash'");
			return;
		}

		string receiver_id = PlayerPrefs.GetString ("tmp_messages_receiver_id");

		// With no BackendManager in the scene, nothing is sent and nothing is logged.
		BackendManager backend = FindObjectOfType<BackendManager>();
		if(backend != null)
		{
			backend.SendMessages("Wing gewonnen!", "Gefeliciteerd, je hebt een Wing gewonnen!", receiver_id, "reward_wing", "", null, false);
			backend.SendMessages("Stamp gewonnen!", "Gefeliciteerd, je hebt een Stamp gewonnen!", receiver_id, "reward_stamp", "", null, false);
			backend.SendMessages("Challange gewonnen!", "Gefeliciteerd, je hebt een challange gewonnen!", receiver_id, "challenge_won", "", null, false);
			backend.SendMessages("Challange verloren!", "Helaas... you suck!", receiver_id, "challenge_lost", "", null, false);
        }
    }
}
