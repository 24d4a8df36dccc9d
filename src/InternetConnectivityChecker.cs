/*
 * Polls whether the device can reach the internet and raises a static event when that state flips.
 * The constructor schedules CheckConnectionOverTime every five seconds, and each tick runs
 * TestNetworkReachability, which polls the connection test through bigNetworkTest and otherwise
 * trusts Application.internetReachability. InternetAvailable and InternetIsNotAvailable update the
 * shared static InternetReachable flag and fire OnReachabilityChanged only on a transition. The
 * static CheckForConnectivity switch stops every path before it changes state.
 */
using System.Collections;
using UnityEngine;

public class InternetConnectivityChecker
{
    private const int CheckInterval = 5;
    /// <summary>
    /// Seconds PingOverTime waits for a reply before it gives up and reports the internet as
    /// unavailable.
    /// </summary>
    private const int WaitInterval = 5;

    private const int maxMisses = 2; //NOT CURRENTLY USED!!!

    /// <summary>
    /// When true, a carrier data connection counts as internet access in CheckConnection.
    /// </summary>
    private const bool allowCarrierDataNetwork = true;

    /// <summary>
    /// Static and shared by every instance; it is called with the new state only when
    /// InternetReachable actually changes.
    /// </summary>
    public static InternetConnectivityChanged OnReachabilityChanged;
    public static bool InternetReachable { get; private set; }

    //Should the connectivity checks run at all
    public static bool CheckForConnectivity = true;

    private int timeToCheckInternet = 10;
    private int serverPort = 9999;
    private int currentMisses = 0;
    private MonoBehaviour parent;

    /// <summary>
    /// Last reachability TestNetworkReachability settled on; its return value is derived from this
    /// field.
    /// </summary>
    private static NetworkReachability _currentReachability;

    /// <summary>
    /// Starts Undetermined; while it holds Error, the next connection test is forced to rerun
    /// instead of returning the cached result.
    /// </summary>
    private ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;

    //We get a public IP, try to reach ourselves on that IP address, are we blocked by a firewall?
    private bool useNat = false;
    /// <summary>
    /// These three fields carry state across polls, because the connection test finishes over
    /// several calls rather than in one.
    /// </summary>
    private bool doneTesting = false;
    private bool probingPublicIP = false;
    private float natTmer = 0.0f;

    private string testStatus = "Testing network connection capabilities.";
    private string testMessage = "Test in progress";
    private string shouldEnableNatMessage = string.Empty;
    private bool DO_LOGS = true;
    private const string pingAddress = "203.0.113.21";
    #region PUBLIC

    /// <summary>
    /// InvokeRepeating looks the method up by name on parent, not on this object, so parent must
    /// expose a CheckConnectionOverTime method; the first call runs at once, then every five
    /// seconds.
    /// </summary>
    public InternetConnectivityChecker(MonoBehaviour parent)
    {
        this.parent = parent;
        // Starting as reachable means the first failed check raises a lost event rather than
        // staying silent.
        InternetReachable = true;
        parent.InvokeRepeating("CheckConnectionOverTime", 0, 5f);
    }

    public void CheckConnectionOverTime()
    {
        if (!CheckForConnectivity)
            return;

        TestNetworkReachability(true);
    }
    #endregion
    #region DETECTION
    /// <summary>
    /// Coroutine that checks the ping once per frame until it completes or WaitInterval seconds of
    /// real time pass, so a paused or slowed time scale does not stretch the wait. If connectivity
    /// checks are switched off mid-wait it exits without reporting either state.
    /// </summary>
    private IEnumerator PingOverTime()
    {
        Ping ping = new Ping(pingAddress);
        float pingStartTime = Time.realtimeSinceStartup;

        bool keepChecking = true;
        bool hasInternet = false;
        while (keepChecking)
        {
            if (!CheckForConnectivity)
                yield break;

            if (ping.isDone)
            {
                keepChecking = false;
                // A time of -1 on a finished ping means no reply arrived.
                if (ping.time != -1)
                    hasInternet = true;
            }

            // Example: started at 12.0 s, at 17.1 s the elapsed 5.1 exceeds 5, so the loop ends
            // and reports unavailable unless the ping had already answered.
            if (Time.realtimeSinceStartup - pingStartTime > WaitInterval)
                keepChecking = false;

            yield return new WaitForEndOfFrame();
        }

        if (hasInternet)
            InternetAvailable();
        else
            InternetIsNotAvailable();
    }
    /// <summary>
    /// A reachability value not matched below leaves the result false, which also reports the
    /// connection as lost.
    /// </summary>
    private bool CheckConnection()
    {
        bool hasInternetAccess = false;

        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                {
                    hasInternetAccess = allowCarrierDataNetwork;
                    break;
                }
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                {
                    hasInternetAccess = true;
                    break;
                }
            case NetworkReachability.NotReachable:
                {
                    hasInternetAccess = false;
                    break;
                }
        }

        if (!hasInternetAccess)
            InternetIsNotAvailable("Application.internetReachibilty == NetworkReachability.NotReachable");

        return hasInternetAccess;
    }

    /// <summary>
    /// The flag is cleared even when no one is subscribed, so repeated misses after the first stay
    /// silent.
    /// </summary>
    private void InternetIsNotAvailable(string reason = "")
    {
        if (!CheckForConnectivity)
            return;

        if (InternetReachable && OnReachabilityChanged != null)
        {
            Jets.LogWarning("InternetConnection lost: " + reason);
            OnReachabilityChanged(false);
        }

        InternetReachable = false;
    }

    private void InternetAvailable()
    {
        if (!CheckForConnectivity)
            return;

        // Any success clears the miss count.
        currentMisses = 0;

        if (!InternetReachable && OnReachabilityChanged != null)
            OnReachabilityChanged(true);

        InternetReachable = true;
    }
    #endregion
    #region TESTING
    /// <summary>
    /// Also forces a fresh test when the previous result was Error. Returns true unless the stored
    /// reachability is NotReachable, including after the exception fallback.
    /// </summary>
    public bool TestNetworkReachability(bool forceTest)
    {
        if (DO_LOGS)
            Jets.Log("NETWORK - CHECKING NETWORK");

        try
        {
            connectionTestResult = bigNetworkTest(forceTest || connectionTestResult == ConnectionTesterStatus.Error);

            NetworkReachability net = Application.internetReachability;

            //Change the NetworkReachability if the test returned with error and we could not determine the appropriate answer
            if (connectionTestResult == ConnectionTesterStatus.Error)
            {
                if (DO_LOGS)
                    Jets.Log("NETWORK - ERROR IN TESTING NETWORK: " + _currentReachability);

                // An Error result overrides the system report: with Wi-Fi up but the test failing,
                // the app is treated as offline and the lost event fires.
                net = NetworkReachability.NotReachable;
            }

            if (net == NetworkReachability.NotReachable)
            {
                InternetIsNotAvailable();
            }
            else
            {
                InternetAvailable();
            }

            // Only the stored value and the log react to a change; the event was already handled
            // above.
            if (net != _currentReachability)
            {
                _currentReachability = net;

                if (DO_LOGS)
                    Jets.Log("NETWORK - NETWORK STATUS CHANGED: " + _currentReachability + " (" + connectionTestResult + ")");
            }
        }
        catch (System.Exception e)
        {
            if (DO_LOGS)
                Jets.LogError("NETWORK - CAUGHT EXEPTION: " + e.Message + e.StackTrace);

            if (DO_LOGS)
                Jets.LogError("NETWORK - WILL FALLBACK TO: Application.internetReachability" + e.Message + e.StackTrace);

            // This path skips InternetAvailable and InternetIsNotAvailable, so InternetReachable
            // and the event stay unchanged while the return value follows the system report.
            _currentReachability = Application.internetReachability;
        }

        return _currentReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Polls the test once per call; while it runs it returns Undetermined, so successive ticks
    /// move it forward. It records a message, whether NAT punchthrough is needed and whether
    /// testing is finished.
    /// </summary>
    private ConnectionTesterStatus bigNetworkTest(bool forceTest, bool fireEvent = true)
    {
        //Start/Poll the connection test, report the results in a label and react to the results accordingly
        connectionTestResult = Network.TestConnection(forceTest || connectionTestResult == ConnectionTesterStatus.Error);

        switch (connectionTestResult)
        {
            case ConnectionTesterStatus.Error:
                testMessage = "Problem determining NAT capabilities";
                doneTesting = true;
                break;

            case ConnectionTesterStatus.Undetermined:
                testMessage = "Undetermined NAT capabilities";
                doneTesting = false;
                break;

            case ConnectionTesterStatus.PublicIPIsConnectable:
                testMessage = "Directly connectable public IP address.";
                useNat = false;
                doneTesting = true;
                break;

            // This case is a bit special as we now need to check if we can circumvent the blocking by using NAT punchthrough
            case ConnectionTesterStatus.PublicIPPortBlocked:
                testMessage = "Non-connectable public IP address (port " + serverPort + " blocked), running a server is impossible.";
                useNat = false;
                if (!probingPublicIP)
                {
                    // The NAT test result replaces the blocked result and is what this call
                    // returns.
                    connectionTestResult = Network.TestConnectionNAT();
                    probingPublicIP = true;
                    testStatus = "Testing if blocked public IP can be circumvented";
                    // Opens a ten-second window measured in scaled game time; a later poll that
                    // still sees a blocked port after it gives up and marks NAT as needed.
                    natTmer = Time.time + 10;
                }
                else if (Time.time > natTmer)
                {
                    probingPublicIP = false; 		// reset
                    useNat = true;
                    doneTesting = true;
                }
                break;

            // doneTesting keeps its previous value here, as in the default case.
            case ConnectionTesterStatus.PublicIPNoServerStarted:
                testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.";
                break;

            case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
                useNat = true;
                doneTesting = true;
                break;

            case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
                testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
                useNat = true;
                doneTesting = true;
                break;

            case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
            case ConnectionTesterStatus.NATpunchthroughFullCone:
                testMessage = "NAT punchthrough capable. Can connect to all servers and receive connections from all clients. Enabling NAT punchthrough functionality.";
                useNat = true;
                doneTesting = true;
                break;

            default:
                testMessage = "Error in test routine, got " + connectionTestResult;
                break;
        }

        // doneTesting persists between calls, so the summary is logged on every later poll until
        // an Undetermined result clears it.
        if (doneTesting)
        {
            if (useNat)
                shouldEnableNatMessage = "When starting a server the NAT punchthrough feature should be enabled (useNat parameter)";
            else
                shouldEnableNatMessage = "NAT punchthrough not needed";

            testStatus = "Done testing";
            if (DO_LOGS)
            {
                Jets.Log("NETWORK TEST - " + shouldEnableNatMessage);
                Jets.Log("NETWORK TEST - " + testStatus + ": " + testMessage);
                Jets.Log("NETWORK TEST ---------------------------------------------");
            }
        }

        return connectionTestResult;
    }
    #endregion
}
