/// <summary>
/// Holds app-wide settings, grouped into nested static classes by area: beta feedback, backend
/// access, flight-data timing and external service keys. Const members are fixed when code is
/// compiled, while the static non-const fields can be reassigned while the app runs.
/// </summary>
public static class ApplicationGlobals {
	
	public const string ApplicationVersion = "1.0.0";
	public static bool DevMode = false;
	/// <summary>
	/// The field has the same name as its enum type, which C# resolves by context; it starts at
	/// errorsAndExceptions.
	/// </summary>
	public static DebugVerbose DebugVerbose = DebugVerbose.errorsAndExceptions;
	public static bool UseRemoteGlobalGameplaySettings = true;

	public static class BetaInfo {
		public const string feedbackPageUrl = "http://jetsbackend.example/feedback/";
		public const string screenshotPageUrl = "http://jetsbackend.example/php/screenshotUpload.php";
		/// <summary>
		/// Unlike the const page addresses beside it, this flag can be switched at runtime.
		/// </summary>
		public static bool betaEnabled = false;
	}

	public static class BackendInfo {
		public const bool usingProductionUrl = true;
		public const string productionUrl = "https://jetsbe.example/backend/";
		public const string developmentUrl = "https://jetsbe-acceptance.example/backend/";
		public const string productionIP = "203.0.113.21";
		public const bool unlockAllMission = false;
		public const bool useEncryption = true;
		public const string encryptionKey = "REPLACE_WITH_32_CHAR_KEY_0000000";
		public const string encryptionIV = "REPLACE_WITH_32_CHAR_IV_00000000";
		public const bool simulateFailtyBackend = false;
	}
	
	public static class FlightDataInfo {
		/// <summary>
		/// All three values are whole hours; the first notice offset equals this 24-hour window,
		/// and the second comes 23 hours after it.
		/// </summary>
		public const int currentTravelHoursTimespan = 24;
		public const int firstNotificationHoursBefore = 24;
		public const int secondNotificationHoursBefore = 1;
	}
	
	public static class GigyaInfo {
		public const string AppKey = "YOUR_GIGYA_APP_KEY";
		public const string FacebookOpenGraphChallenge = "YOUR_FACEBOOK_APP_ID";
	}
	
	public static class IndoorsInfo {
		public const bool ShowDebugLogs = false;
		public const string productionApiKey = "YOUR_INDOORS_API_KEY";
		public const int productionBuildingID = 326875354;
	}
	
}
