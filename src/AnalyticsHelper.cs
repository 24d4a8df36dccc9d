/*
 * Turns game, login, shop and revive events into colon-separated event names and passes each one,
 * with a numeric value, to GA.API.Design.NewEvent. A completed real-money purchase also goes to
 * GA.API.Business.NewEvent. Game enums are first mapped by the private GetFriendly helpers to
 * display text, with "Unknown" for unlisted values, so the same mission, city or mode always gives
 * the same name segment. Enums appended directly, such as the login platform or powerup state, add
 * their member name. The methods hold no state and can be called in any order.
 */
using UnityEngine;

public static class AnalyticsHelper 
{
	// session results
	public static void HandleSession(GameSessionData gameSesiondata)
	{
		// Each statistic is sent as its own event under the same "Game:Session Result:<mission>"
		// prefix, with the statistic as the value instead of a count of 1. For example, 12 stamps
		// in "Collect stamps" gives "Game:Session Result:Collect stamps:Stamps Picked up" with
		// value 12.
		string missionName = GetFriendlyMissionNames(gameSesiondata.missionType);

		GA.API.Design.NewEvent("Game:Session Result:" + missionName + ":Stamps Picked up" , gameSesiondata.stampsCollected);
		GA.API.Design.NewEvent("Game:Session Result:" + missionName + ":Wings Picked up", gameSesiondata.wingsCollected);
		GA.API.Design.NewEvent("Game:Session Result:" + missionName + ":Mission Score", gameSesiondata.missionCurrentScore);
		GA.API.Design.NewEvent("Game:Session Result:" + missionName + ":Rockets Used", gameSesiondata.boostsUsed);
		GA.API.Design.NewEvent("Game:Session Result:" + missionName + ":Total Game Time", gameSesiondata.totalGameTime);
		GA.API.Design.NewEvent("Game:Session Result:" + missionName + ":Bumbs", gameSesiondata.bumbs);

	}

	// iap success
	public static void HandlePowerupPurchaseCompleted(bool buyWithDiamonds, string iapName, bool succesfull)
	{
		string currencyName = GetFriendlyCurrencyName(buyWithDiamonds);
		// Starts as "Failed" and is replaced only when succesfull is true, so the last name
		// segment is always one of these two values.
		string successfulResult = "Failed";

		if (succesfull)
		{
			successfulResult = "Success";
		}

		// only needed in named event. According to manual, can't used items, no progression available
		GA.API.Design.NewEvent("Monetization:" + iapName + ":" + currencyName + ":" + successfulResult, 1);
	}

	/// <summary>
	/// Sends the "Init" counterpart of HandlePowerupPurchaseCompleted with the same name shape, so
	/// Init counts can be set against Success and Failed counts for the same item and currency.
	/// </summary>
	public static void HandlePowerupPurchase(bool buyWithDiamonds, string iapName)
	{
		string currencyName = GetFriendlyCurrencyName(buyWithDiamonds);

		GA.API.Design.NewEvent("Monetization:" + iapName + ":" + currencyName + ":" + "Init", 1);
	}

	public static void HandleNewXPLevel(MissionType missionType, int newLevel)
	{
		string missionName = GetFriendlyMissionNames(missionType);
		// The level number is part of the event name rather than the value, so each level reached
		// gets its own event, e.g. "Progress:Level Up:Aerobatics:5".
		GA.API.Design.NewEvent("Progress:Level Up:" + missionName + ":" + newLevel, 1);
	}

	public static void HandleUnlockedMissionByXp(MissionType missionType)
	{
		string missionName = GetFriendlyMissionNames(missionType);
		GA.API.Design.NewEvent("Progress:Mission Unlocked:" + missionName, 1);
	}

	public static void HandleUnlockedMissionByBuying(MissionType missionType)
	{
		string missionName = GetFriendlyMissionNames(missionType);
		// Shares the "Monetization:" prefix with the purchase events and ends in "Premium", which
		// separates a bought mission from the XP unlock sent by HandleUnlockedMissionByXp.
		GA.API.Design.NewEvent("Monetization:Mission:" + missionName + ":" + "Premium"  , 1);
	}

	public static void HandleOpenLoginState()
	{
		GA.API.Design.NewEvent("Visit:Login screen", 1);
	}

	public static void HandleGuestLogin()
	{
		GA.API.Design.NewEvent("Flow:Login Screen:Choose Guest", 1);
	}

	public static void HandleSocialLogin( )
	{ 
		GA.API.Design.NewEvent("Flow:Login Screen:Choose Login", 1);
	}

	public static void HandleSocialLoginSuccesfull(bool successfull, GigyaLoginPlatform platform)
	{
		if (successfull)
		{
			// Only a successful login carries the platform, written as its enum member name;
			// failures are counted under one name for all platforms.
			GA.API.Design.NewEvent("Flow:Login:Success:" + platform, 1);
		}
		else
		{
			GA.API.Design.NewEvent("Flow:Login:Failed", 1);
		}
	}

	public static void HandleEndGame(UserMenuChoices userChoices, AnalyticModes modus)
	{
		string gameMode = GetFriendlyPlayModes(modus);
		string missionName = GetFriendlyMissionNames(userChoices.missionType);
		string cityName = GetFriendlyCityNames(userChoices.cityType);
		GA.API.Design.NewEvent("Game:End Game Session:" + gameMode + ":" + missionName + ":" + cityName , 1);
	}

	public static void HandleStartGame(UserMenuChoices userChoices, AnalyticModes modus, bool everythingUnlocked)
	{
		// "Visit:Game" is sent before anything is read from userChoices; the events after it split
		// the same start by mode, mission, city and picked powerup so each can be counted on its
		// own.
		GA.API.Design.NewEvent("Visit:Game" , 1);
		string gameMode = GetFriendlyPlayModes(modus);
		string missionName = GetFriendlyMissionNames(userChoices.missionType);
		string cityName = GetFriendlyCityNames(userChoices.cityType);
		string powerUpName = GetFriendlyPowerupName(userChoices.powerupType);
		GA.API.Design.NewEvent("Game:Start Game Session:" + gameMode + ":" + missionName + ":" + cityName, 1);
		GA.API.Design.NewEvent("Game:City:" + cityName, 1);
		GA.API.Design.NewEvent("Game:Game Type:" + gameMode, 1);
		GA.API.Design.NewEvent("Game:Mission:" + missionName, 1);
		GA.API.Design.NewEvent("Game:Start Game:"+  missionName + ":" + cityName, 1);
		GA.API.Design.NewEvent("Game:Powerup:" + powerUpName + ":Picked", 1);
		GA.API.Design.NewEvent("Social:Gametype:" + gameMode, 1);
		// These three extra events are sent only when the caller reports everything unlocked, so
		// their counts reflect choices not limited by progress.
		if (everythingUnlocked)
		{
			GA.API.Design.NewEvent("Game:Popular:City:" + cityName, 1);
			GA.API.Design.NewEvent("Game:Popular:Mission:" + missionName, 1);
			GA.API.Design.NewEvent("Game:Popular:Game Type:" + gameMode, 1);
		}
	}

	public static void HandleOpenIapShop(string origin)
	{
		// The origin appears twice, once reduced by IsExplicit and once raw, so "MainMenu" gives
		// "Visit:Shop:Explicit:MainMenu".
		GA.API.Design.NewEvent("Visit:Shop:" + IsExplicit(origin) +  ":" + origin, 1);
	}

	public static void HandleSwitchTabShop(IapShopPopup.ShopState currentState)
	{
		GA.API.Design.NewEvent("Visit:Shop:Switch State" + currentState, 1);		
	}
		
	// Shop

	public static void HandlePurchaseSuccesfull(PurchasableItem purchasableItem, string origin)
	{
		string eventInfo = "Monetization:" + purchasableItem.name;
		string currency = purchasableItem.isoCurrencySymbol;
		// Converts the local price to whole cents by multiplying by 100 and truncating toward
		// zero, e.g. 4.5 gives 450; the currency code is passed separately, so amounts in
		// different currencies stay apart.
		int priceInCents = (int)(purchasableItem.priceInLocalCurrency * 100);
		GA.API.Business.NewEvent(eventInfo, currency, priceInCents);

		// After the business event, a design event with the same item prefix records where the
		// purchase came from, matching the ":Choosen:" event from HandlePurchaseChoosen.
		GA.API.Design.NewEvent(eventInfo + ":Purchased:" + IsExplicit(origin) + ":" + origin, 1);
	}

	public static void HandlePurchaseChoosen(PurchasableItem purchasableItem, string origin)
	{
		string eventInfo = "Monetization:" + purchasableItem.name;
		GA.API.Design.NewEvent(eventInfo + ":Choosen:" + IsExplicit(origin) + ":" + origin, 1);
	}

	public static void HandleOpenRevive()
	{
		GA.API.Design.NewEvent("Game:Revive:Popup", 1);
	}

	public static void HandleRevive(bool revived, float analyticsTime, float countDownTime, int amountOfDiamonds)
	{
		// The three branches split outcomes by comparing analyticsTime with countDownTime. With a
		// countdown of 10, buying at 4.7 sends the bucket "Time Till Buy:4" plus 4.7 as an
		// averaged value. Not buying at 10 or later counts as time passed. Not buying at 4.7
		// reports 4.7 as a skip.
		if (revived)
		{
			GA.API.Design.NewEvent("Game:Revive:Bought:" + amountOfDiamonds , 1);
			GA.API.Design.NewEvent("Game:Revive:Time Till Buy:" + Mathf.Floor(analyticsTime), 1);
			GA.API.Design.NewEvent("Game:Revive:Time Till Buy (Avg)", analyticsTime);
			GA.API.Design.NewEvent("Monetization:Revive:Premium currency", 1);
		}
		else if (analyticsTime >= countDownTime)
		{
			GA.API.Design.NewEvent("Game:Revive:Time Passed", 1);
		}
		else
		{
			GA.API.Design.NewEvent("Game:Revive:Skipped (Avg)", analyticsTime);
		}
	}

	public static void HandleIntroSkip(MissionType missionType)
	{
		string missionName = GetFriendlyMissionNames(missionType);
		GA.API.Design.NewEvent("Game:Skip Intro:" + missionName, 1);
	}

	public static void HandlePowerUp(PowerUpTypes type, AnalyticState state)
	{
		string powerUpName = GetFriendlyPowerupName(type);
		// The state is appended as its enum member name, so each AnalyticState value gives its own
		// event for each powerup.
		GA.API.Design.NewEvent("Game:Powerup:" + powerUpName + ":" + state, 1);
	}

	// RALTAVEL
	public static void HandleNewFlight()
	{
		GA.API.Design.NewEvent("RALTAVEL:Customers:Flight Booked" , 1);
	}

	public static void HandleEligbleForFlight()
	{
		GA.API.Design.NewEvent("RALTAVEL:Customers:Eligble For Reward" , 1);
	}

	public static void HandleClaimFlightReward()
	{
		GA.API.Design.NewEvent("RALTAVEL:Customers:Claimed Reward" , 1);
	}

	internal static void HandleOpenSettings()
	{
		GA.API.Design.NewEvent("Flow:Settings" , 1);
	}

	internal static void HandleOpenCredits()
	{
		GA.API.Design.NewEvent("Flow:Settings:Credits" , 1);
	}

	internal static void HandleLogout()
	{
		GA.API.Design.NewEvent("Flow:Log Out" , 1);
	}

	internal static void HandleOpenMessages()
	{
		GA.API.Design.NewEvent("Flow:Messages" , 1);
	}

	// helpers
	private static string IsExplicit(string origin)
	{
		string result ="Implicit";
		// The comparison is exact and case-sensitive, so only "MainMenu" counts as Explicit; every
		// other string, including null, gives Implicit.
		if (origin == "MainMenu")
		{
			result = "Explicit";
		}
		return result;
	}

	private static string GetFriendlyCurrencyName(bool isPremium)
	{
		string result = "In-game";
		if (isPremium)
		{
			result = "Premium";
		}
		return result;
	}

	private static string GetFriendlyPowerupName(PowerUpTypes type)
	{
		// Any PowerUpTypes value not handled by the switch keeps this "Unknown" text.
		string result = "Unknown";

		switch (type)
		{
			case PowerUpTypes.Multiplier:
				result = "Coin multiplier";
				break;
			case PowerUpTypes.CoinMagnet:
				result = "Coin magnet";
				break;
			case PowerUpTypes.Shield:
				result = "Shield";
				break;
		}
		return result;
	}

	private static string GetFriendlyPlayModes(AnalyticModes mode)
	{
		string result = "Unknown";
		switch (mode)
		{
		case AnalyticModes.Singleplayer:
			result = "Singleplayer";
			break;
		case AnalyticModes.Challenger:
			result = "Challenge start";
			break;
		case AnalyticModes.AcceptingChallenge:
			result = "Challenge accept";
			break;
		}

		return result;
	}

	private static string GetFriendlyCityNames(CityType cityType)
	{
		string result = "Unknown";
		switch (cityType)
		{
		case CityType.ams:
			result = "Amsterdam";
			break;
		case CityType.nyc:
			result = "New York";
			break;
		case CityType.mal:
			result = "Mangole";
			break;
		}
		return result;
	}

	private static string GetFriendlyMissionNames(MissionType missionType)
	{
		// Values not in the switch give "Unknown", while MissionType.undefined maps to empty text,
		// which leaves an empty segment between colons in event names built from it.
		string result = "Unknown";
		switch (missionType)
		{
		case MissionType.undefined:
			result = string.Empty;
			break;
		case MissionType.hitAndRun_Pigeon:
			result = "Get the tulips";
			break;
		case MissionType.hitBreakables:
			result = "Hit the breakables";
			break;
		case MissionType.survival:
			result = "Time trial";
			break;
		case MissionType.aerobatics:
			result = "Aerobatics";
			break;
		case MissionType.collectStamps:
			result = "Collect stamps";
			break;
		case MissionType.allInOne:
			result = "All in One";
			break;
		}
			
		return result;
	}
}
