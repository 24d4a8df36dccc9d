/*
 * Drives the flight reward flow: it loads the user's travels, picks the nearest upcoming flight
 * and steps a small state machine until the flight's zone is entered, then grants or expires the
 * reward. LoadFlightData asks the flight controller for travels, and OnTravelsLoaded starts
 * CheckFlightStatus on a repeating timer. Each tick runs one step for the current State and
 * returns early unless the visible state is the main menu and the flow is not idle. The info GUI's
 * booking reward callback and CheckForIfFlightIsWithinADay restart the flow after a pause, and the
 * indoors communicator is polled for connection, Bluetooth and zone presence.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FlightFlowHandler : MonoBehaviour, IStateAware 
{
    public enum State
    {
        idle,
        waitingForData,
        waitingForIndoorsEnabled,
        waitingForIndoorsZoneEnter,
		claimReward,
		notifyExpired,
        destroyed,
    }

    private MainMenuState parent;
    /// <summary>
    /// Interval for the repeating CheckFlightStatus call: the first tick runs at once, then one
    /// every 2 seconds.
    /// </summary>
    private float updateIntervalSeconds = 2f;
	
	private UserDataManager userManager;
	private FlightInfoGuiState flightInfoGuiState;
	private FlightRewardGuiState flightRewardGuiState;
	private IndoorsCommunicator indoors;
    private State state = State.idle;
    /// <summary>
    /// Last visual state reported through OnVisualStateChange; CheckFlightStatus only acts while
    /// this is a MainMenuState.
    /// </summary>
    private BaseState currentState;
	private FlightData currentFlightData;
	private FlightDataController flightDataController;
	/// <summary>
	/// Static so the localization and Bluetooth popups show at most once while these fields keep
	/// their value, across handler instances.
	/// </summary>
	private static bool prefsLocalizationNotified = false;
	private static Boolean prefsBluetoothNotified = false;
    
    /// <summary>
    /// Must run before any check: it resolves the user manager and indoors communicator by scene
    /// search, creates both GUI child states, and loads flights only if no load has run since the
    /// last resume.
    /// </summary>
    public void Initialize(MainMenuState parent)
    {
        this.parent = parent;
		userManager = GameObject.FindObjectOfType<UserDataManager>();
		indoors = GameObject.FindObjectOfType<IndoorsCommunicator>();
        flightDataController = userManager.flightController;

		flightInfoGuiState = (FlightInfoGuiState)parent.CreateChildState(typeof(FlightInfoGuiState));
		if (flightInfoGuiState != null) {
			flightInfoGuiState.Initialize();
		}
		
		flightRewardGuiState = (FlightRewardGuiState)parent.CreateChildState(typeof(FlightRewardGuiState));
		if (flightRewardGuiState != null) {
			flightRewardGuiState.Initialize();
		}
		
		if (!hasLoadedFlightData) {
			LoadFlightData();
		}
    }

	/// <summary>
	/// Static load flag: set by LoadFlightData and cleared when the app resumes, so the next
	/// Initialize after a resume fetches travels again.
	/// </summary>
	private static bool hasLoadedFlightData = false;
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false)
			hasLoadedFlightData = false;
	}

    private void OnDestroy()
    {
        state = State.destroyed;
    }

    /// <summary>
    /// Replaces the controller's flight list with a single generated flight of the given status, so
    /// the flow can be exercised without backend data.
    /// </summary>
    public void DebugGenData(FlightDataStatus status)
    {
        flightDataController.flightData = new List<FlightData>();
        flightDataController.flightData.Add(GenFakeFlightData(status));
    }

	/// <summary>
	/// Builds a flight one hour ahead: secondsFromNow is 3600 and travelDateTime is local now plus
	/// that, with both rewards set and a single zone.
	/// </summary>
	private FlightData GenFakeFlightData(FlightDataStatus status)
	{
		FlightData newData = new FlightData();
		newData.destinationFull = "New York City";
        newData.checkinReward = new FlightRewardData();
        newData.checkinReward.diamonds = 20;
        newData.bookingReward = new FlightRewardData();
        newData.bookingReward.diamonds = 10;
        newData.isToday = true;
		newData.status = status;
		newData.secondsFromNow = 3600;
		newData.travelDateTime = DateTime.Now + TimeSpan.FromSeconds(newData.secondsFromNow);
        newData.zones = new string[] { "Tuinkant" };
        return newData;
	}

	#region IStateAware implementation
	public void OnSceneStateChange(BaseState oldState, SceneState newState) { }
    public void OnGameStateChange(BaseState oldState, GameState newState, bool isNewScene) { }
    public void OnChildStateChange(BaseState state, bool activated)  { }
	public void OnVisualStateChange(BaseState oldState, VisualState newState, bool isNewScene)
    {
        currentState = newState;
    }
	#endregion


	public void LoadFlightData()
	{
		Jets.Log("LoadFlightData");
		hasLoadedFlightData = true;
		
		// Travels are only requested online, with a controller and a user that has a non-empty id;
		// otherwise nothing is loaded and the flow stays idle.
		if (!UserDataManager.OfflineModusEnabled && 
            userManager != null && 
		    userManager.flightController != null && 
		    userManager.currentUser != null && !string.IsNullOrEmpty(userManager.currentUser.gigyaId))
		{
			//Load flights + FlightReward data
			userManager.flightController.LoadAndParseTravels(OnTravelsLoaded);
		}
	}

	void OnTravelsLoaded(List<FlightData> flightData)
	{
		Jets.Log("OnTravelsLoaded: " + GenLogFlightData(flightData));
		
        // An empty or null result leaves the state idle and starts no timer.
        if (flightData == null || flightData.Count == 0)
			return;

        state = State.waitingForData;
        InvokeRepeating("CheckFlightStatus", 0, updateIntervalSeconds);

        if (state == State.destroyed)
            return;
	}
	
	string GenLogFlightData(List<FlightData> flights)
	{
		string log = "Start flightdata log:\n";
		
		if (flights == null)
			return log + "End flightdata log!";
		
		for (int i = 0; i < flights.Count; i++)
		{
			log += "Idx [" + i + "] =>" + flights[i].destinationFull + ", travelDateTime: " + flights[i].travelDateTime + "\n, secondsFromNow: " + flights[i].secondsFromNow + "\n";
			
			if (flights[i].zones != null)
			{
				log += ", zones: " + flights[i].zones.Length + "\n";
				foreach (string zone in flights[i].zones)
				{
					log += "    '" + zone + "'\n";
				}
			}
		}
		
		log = log + "End flightdata log!";
		return log;
	}

	
	void CheckFlightStatus()
	{	
		// The timer keeps firing while idle; this guard turns those ticks into no-ops.
		if (!(currentState is MainMenuState) || state == State.idle) {
			return;
		}

		switch (state) 
		{
		case State.waitingForData:
			{
				if (flightDataController.flightData != null)
				{					
					// Only flights at or after the current UTC time remain; FindAll returns a new
					// list, so sorting below leaves the controller's list untouched.
					List<FlightData> newFlights = flightDataController.flightData.FindAll(item => item.travelDateTime >= DateTime.UtcNow);
							
					if (newFlights != null && newFlights.Count > 0)
					{
						// Ascending by secondsFromNow, so with flights at 7200 and 3600 seconds
						// the 3600 one becomes currentFlightData.
						newFlights.Sort((a, b) => a.secondsFromNow.CompareTo(b.secondsFromNow));
						
						currentFlightData = newFlights[0];
						
						// A New flight first shows the info GUI and parks the flow in idle; it
						// resumes only through OnBookingRewardClaimed.
						if (newFlights[0].status == FlightDataStatus.New)
						{
							flightInfoGuiState.Open(currentFlightData);
							flightInfoGuiState.OnRewardClaimed += OnBookingRewardClaimed;
							AnalyticsHelper.HandleNewFlight();
							state = State.idle;
						} else
						{
							CheckForIfFlightIsWithinADay();
						}
						Jets.Log("CheckTravelStatus - goto 'waitingForIndoorsEnabled' state, opening infoGuiState with " + newFlights.Count + " new flights");
					} else
					{
						Jets.Log("CheckTravelStatus - keep waiting, there are no new flights available");
						return;
					}
				} else
				{
					Jets.Log("CheckTravelStatus - Waiting for data...");
				}
				break;
			}
			case State.waitingForIndoorsEnabled:
			{
				if (indoors == null)
				{
					Jets.LogError("CheckTravelStatus error - IndoorsCommunicator Null!");
					state = State.idle;
					return;
				}
				
				// Without localization permission the flow stays in this state and retries on
				// every tick.
				if (!indoors.LocalizationAuthorized)
				{
					Jets.Log("CheckTravelStatus - No LocalizationAuthorized");
					if (!prefsLocalizationNotified) {
						ChoicePopup.OpenOkPopup("FlightFlow_CheckAuthorization", "FlightFlow_CheckAuthorizationMessage", "DefaultOk", null, null, null, true, true);
						prefsLocalizationNotified = true;
					}
					return;
				} 
				
				// While disconnected, a connect is started only if one is not already in progress;
				// the state is kept so the next tick checks again.
				if (!indoors.IsConnected)
				{
					//Restart?
					Jets.LogWarning("CheckTravelStatus - IndoorsCommunicator.IsConnected false!");
					
					if (!indoors.connecting)
					{
						indoors.InitIndoors();
					}
				} else
				{
					Jets.Log("CheckTravelStatus - goto 'waitingForIndoorsZoneEnter' state!");
					state = State.waitingForIndoorsZoneEnter;
				}
				break;
			}
			case State.waitingForIndoorsZoneEnter:
			{
				// Losing the connection drops back one step so the connect logic runs again.
				if (indoors == null || !indoors.IsConnected)
				{
					Jets.LogWarning("CheckTravelStatus - IndoorsCommunicator turned NULL or was Disconnected!");
					state = State.waitingForIndoorsEnabled;
					return;
				}
                if (indoors.LocalizationPaused) {
                    Jets.LogWarning("CheckTravelStatus - waitingForIndoorsZoneEnter, localizationPaused, resuming!");
                    indoors.StartIndoors();
                }
				
                if (!indoors.Bluetooth) {
					Jets.Log("CheckTravelStatus - No Bluetooth");
					if (!prefsBluetoothNotified) {
			            ChoicePopup.OpenOkPopup("FlightFlow_CheckBluetoothTitle", "FlightFlow_CheckBluetoothMessage", "DefaultOk", null, null, null, true, true);
						prefsBluetoothNotified = true;
					}
					return;
				}
				
                // The first zone the user is inside decides the outcome; if none matches, the
                // state is kept and zones are checked again next tick.
                if (currentFlightData != null && currentFlightData.zones != null && currentFlightData.zones.Length > 0)
                {
                    foreach (string zone in currentFlightData.zones)
                    {
                        if (indoors.IsInZone(zone))
                        {
                            // A flight still in the future yields the reward; one already past its
                            // travel time is reported as expired.
                            if (currentFlightData.travelDateTime > DateTime.UtcNow)
                            {
                                state = State.claimReward;
                                Jets.Log("CheckTravelStatus - goto 'claimReward' state!");
                            } else
                            {
                                state = State.notifyExpired;
                                Jets.Log("CheckTravelStatus - goto 'notifyExpired' state!");
                            }
                            
                            if (indoors != null)
                                indoors.StopIndoors();
                            
                            // Leaves only the zone loop; the switch is exited by the following
                            // break.
                            break;
                        }
                    }
                } else
                {
                    Jets.LogWarning("CheckTravelStatus - currentFlightData null or currentFlightData.zones null/empty!");
                }

                break;
            }
			
			// Runs on the tick after the zone was entered: closes any open popup and the info GUI,
			// shows the reward GUI, records analytics and calls the backend claim.
			case State.claimReward:
			{
				BasePopup.CloseCurrent();
				
				if (flightInfoGuiState != null) 
				{				
					flightInfoGuiState.Close();
				}
				
				if (flightRewardGuiState != null) 
				{				
					flightRewardGuiState.Open(currentFlightData);
				}
				AnalyticsHelper.HandleClaimFlightReward();
				
				ClaimReward();
				
				state = State.idle;				
				break;
			}
			
			// Closes both GUIs and shows the expired popup with the flight's destination filled
			// in, then goes idle.
			case State.notifyExpired:
			{
				if (flightInfoGuiState != null) 
				{				
					flightInfoGuiState.Close();
				}
				
				if (flightRewardGuiState != null) 
				{				
					flightRewardGuiState.Close();
				}
				
				string message = DictionaryManager.Instance.GetDynamicText("FlightFlow_DateExpiredMessage", "destination", currentFlightData.destinationFull);
				ChoicePopup.OpenOkPopup("FlightFlow_DateExpiredTitle", message, "DefaultContinue", null, null, null, true, true, false);

                Jets.Log("TODO: SetFlightDate backend call with changed status!!!");
                state = State.idle;
                
				break;
			}
		}
	}

	/// <summary>
	/// Unsubscribes first so this handler runs once per subscription, then decides whether the flow
	/// continues to the indoors steps.
	/// </summary>
	void OnBookingRewardClaimed()
	{
		Debug.Log("OnBookingRewardClaimed");
		flightInfoGuiState.OnRewardClaimed -= OnBookingRewardClaimed;
		CheckForIfFlightIsWithinADay();
	}
	
	/// <summary>
	/// Eligible when travel falls within the next 24 hours: at 10:00 UTC a flight at 09:00 the next
	/// day passes (10:00 next day is later), one at 11:00 the next day sends the flow to idle.
	/// </summary>
	void CheckForIfFlightIsWithinADay()
	{
		if (DateTime.UtcNow.AddHours(24) > currentFlightData.travelDateTime)
		{
			state = State.waitingForIndoorsEnabled;
			AnalyticsHelper.HandleEligbleForFlight();
		} else
		{
			state = State.idle;
		}
	}
	
	/// <summary>
	/// Only online with a controller and a current flight is the claim sent by the flight's hash;
	/// the currency update event then refreshes the parent's currency bar.
	/// </summary>
	void ClaimReward()
	{
		Debug.Log("currentFlightData.hash: " + currentFlightData.hash);
		if (!UserDataManager.OfflineModusEnabled && userManager != null && userManager.flightController != null && currentFlightData != null)
		{
			//Claim FlightReward data
			userManager.flightController.ClaimReward(currentFlightData.hash);
            userManager.inventoryController.OnCurrencyUpdate += OnRewardClaimed;
		}
	}

    void OnRewardClaimed(int wings, int stamps)
    {
        if (parent != null)
        {
            parent.UpdateCurrencyBar(wings, stamps);
        }
    }
}
