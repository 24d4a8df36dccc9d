/*
 * Builds the carousel item lists for missions, cities and powerups, and answers price, inventory
 * and unlock questions for a selected item key. Keys are enum names: the lists use MissionType,
 * CityType or PowerUpTypes ToString values, and the lookup methods turn them back with Enum.Parse,
 * which throws for an unknown name unless caught. Most methods find the UserDataManager in the
 * scene and read its xpController or inventoryController. Visible text comes from
 * DictionaryManager, keyed by a prefix plus the enum name. Each list builder applies the caller's
 * offset through Shift as its final step.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;


public class SelectorItemHelper {

    /// <summary>
    /// Items follow MissionLibrary descriptor order and carry indices starting at 1. The list is
    /// then reordered twice before the caller's offset is applied. Returns null when the managers
    /// are missing.
    /// </summary>
    public static List<GameSetupSelectorItem> GetMissionSelectorItems(int offset)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();

        if (userdataManager == null || userdataManager.xpController == null)
        {
            Jets.LogError("GetAmountInInventory ERROR: userdataManager or xpController null!");
            return null;
        }

        var selectorItems = new List<GameSetupSelectorItem>();
        var index = 1;

        foreach (var mission in MissionLibrary.Instance.descriptors)
        {
            selectorItems.Add(new GameSetupSelectorItem(mission.type.ToString(), mission.available, userdataManager.xpController.IsLocked(mission.type), GetMissionTitle(mission.type), GetMissionDescription(mission.type), "ItemsMissions/" + mission.carouselImage.name, index));
            index++;
        }

        // Counts the items whose locked flag is false; when none are unlocked, the shift amount is
        // -1.
        var availableItems = selectorItems.FindAll(item => !item.locked).Count;
        selectorItems.Shift(availableItems-1);

        //shift available items virtually on position 2, so the previous 2nd item is right of the available item
        if (selectorItems.Count > 0)
        {         
            // Moving the last item to the front rotates the list by one place, so [A,B,C,D]
            // becomes [D,A,B,C].
            var lastItemIndex = selectorItems.Count - 1;
            var lastItem = selectorItems[lastItemIndex];
            selectorItems.RemoveAt(lastItemIndex);
            selectorItems.Insert(0,lastItem);
        }

        selectorItems.Shift(offset);
        return selectorItems;
    }

    /// <summary>
    /// The three cities are fixed: Amsterdam is passed as available and unlocked, the other two as
    /// unavailable and locked, and all three use index 0.
    /// </summary>
    public static List<GameSetupSelectorItem> GetCitySelectorItems(int offset)
    {
        var selectorItems = new List<GameSetupSelectorItem>
        {
            new GameSetupSelectorItem(CityType.nyc.ToString(), false, true, GetCityTitle(CityType.nyc), GetCityDescription(CityType.nyc), "ItemsCities/City_NewYork", 0),
            new GameSetupSelectorItem(CityType.ams.ToString(), true, false, GetCityTitle(CityType.ams), GetCityDescription(CityType.ams), "ItemsCities/City_Amsterdam", 0),
            new GameSetupSelectorItem(CityType.mal.ToString(), false, true, GetCityTitle(CityType.mal), GetCityDescription(CityType.mal), "ItemsCities/City_Malaysia", 0),
        };

        selectorItems.Shift(offset);
        return selectorItems;
    }

    /// <summary>
    /// Every returned list contains an entry built from a null offer, which maps to id 0 and so to
    /// the first PowerUpTypes value.
    /// </summary>
    public static List<GameSetupSelectorItem> GetPowerupSelectorItems(int offset)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();

        if (userdataManager == null || userdataManager.inventoryController == null)
        {
            Jets.LogError("GetAmountInInventory ERROR: userdataManager or inventoryController null!");
            return null;
        }

        var offers = userdataManager.inventoryController.buyablePowerups;

        var selectorItems = new List<GameSetupSelectorItem>();
        // Built before the offers check so that the empty case can return it alone, marked
        // available.
        var newItem = CreateSelectorItemFromOffer(null);

        if (offers == null || offers.Count == 0)
        {
            Jets.LogError("Offers is null or count = 0");
            newItem.available = true;
            selectorItems.Add(newItem);
            return selectorItems;
        }

        // Each offer's availability comes from the gameplay settings, not from the offer.
        for(int index = 0; index < offers.Count; index++)
        {
            var offer = offers[index];

            newItem = CreateSelectorItemFromOffer(offer);
            newItem.available = CheckPowerupAvailabilityByKey(newItem.key);

            selectorItems.Add(newItem);
        }

        // A fresh id-0 entry is placed second. Insert(1) is valid because this point is reached
        // only with at least one offer already added.
        newItem = CreateSelectorItemFromOffer(null);
        newItem.available = true;
        selectorItems.Insert(1,newItem);

        selectorItems.Shift(offset);
        return selectorItems;
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws on an unknown name; that case is logged as a warning
    /// and reported as unavailable.
    /// </summary>
    public static bool CheckPowerupAvailabilityByKey(string key)
    {
        try
        {
            return GlobalGameplaySettings.Values.PowerUp.AvailableTypes.Contains((PowerUpTypes)Enum.Parse(typeof(PowerUpTypes), key));
        }
        catch(Exception e)
        {
            Jets.LogWarning(key + " could not be parsed as 'PowerUpTypes' " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Any exception raised while reading the settings counts as unavailable.
    /// </summary>
    public static bool CheckPowerupAvailabilityByType(PowerUpTypes type)
    {
        try
        {
            return GlobalGameplaySettings.Values.PowerUp.AvailableTypes.Contains(type);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Only the first id of an offer decides the powerup type, and a null offer uses id 0. Image
    /// paths take the form ItemsPowerups/Powerup_ followed by the type name, and the index is
    /// always 0.
    /// </summary>
    private static GameSetupSelectorItem CreateSelectorItemFromOffer(OfferItem offer)
    {
        var id = 0;

        if (offer != null)
            id = offer.itemsIds[0];

        PowerUpTypes powerupType = GetPowerupTypeOnId(id);
        var locked = false;

        var title = GetTitleOnPowerupType(powerupType);
        var carouselImages = "ItemsPowerups/" + "Powerup_";
        var description = GetDescriptionOnPowerupType(powerupType);

        var newItem = new GameSetupSelectorItem(powerupType.ToString(), locked, false, title, description,  carouselImages + powerupType.ToString(), 0);
        return newItem;
    }

    /// <summary>
    /// When the mission has no data, the result is not buyable, playable, price -1 and null.
    /// Otherwise playable is the inverse of the locked flag and price is copied. A locked mission
    /// is buyable only when the mission before it in library order is unlocked, so the first
    /// mission never is. For example, with library order A, B, C, a locked C becomes buyable once B
    /// is unlocked.
    /// </summary>
    public static MissionData GetMissionData(string key, out bool isBuyable, out bool isPlayable, out int price)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();

        if (userdataManager == null || userdataManager.xpController == null)
        {
            Jets.LogError("GetAmountInInventory ERROR: userdataManager or xpController null!");
        }

        var xpController = userdataManager.xpController;
        // Throws if key is not a MissionType name.
        MissionType missionType = (MissionType)Enum.Parse(typeof(MissionType), key);

        MissionData data = xpController.GetMissionXP(missionType);
        if (data == null)
        {
            isBuyable = false;
            isPlayable = true;
            price = -1;
            return null;
        }

        isPlayable = !data.isLocked;
        isBuyable = false;
        price = data.price;

        //check preceding item
        if (data.isLocked)
        {
            var missions = MissionLibrary.Instance.descriptors;
            for (int i = 0; i < missions.Count; i++)
            {
                if (missions[i].type == missionType && i != 0)
                {
                    if (!xpController.IsLocked(missions[i - 1].type))
                    {
                        isBuyable = true;
                    }
                }
            }
        }
        return data;
    }

    /// <summary>
    /// Returns whatever GetMissionXP gives, including null, with no buy or play checks.
    /// </summary>
    public static MissionData GetMissionData(string key)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();
        var xpController = userdataManager.xpController;
        MissionType missionType = (MissionType)Enum.Parse(typeof(MissionType), key);

        return xpController.GetMissionXP(missionType);
    }


    /// <summary>
    /// Returns -1 when the managers are missing and 0 when the powerup is not owned. The inventory
    /// id is the enum's numeric value, so a type whose value is 3 matches the item with id 3.
    /// </summary>
    public static int GetAmountInInventory(string selectedType)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();

        if (userdataManager == null || userdataManager.inventoryController == null)
        {
            Jets.LogError("GetAmountInInventory ERROR: userdataManager or inventoryController null!");
            return -1;
        }

        PowerUpTypes powerupType = (PowerUpTypes)Enum.Parse(typeof(PowerUpTypes), selectedType);
        var selectedId = (int)powerupType;
        var amount = 0;

        var invItem = userdataManager.inventoryController.ownedInventoryItems.Find(item => item.id == selectedId);

        if (invItem != null)
            amount = invItem.amount;

        return amount;
    }


    /// <summary>
    /// Returns the first offer, in list order, whose itemsIds contain the key's numeric enum value.
    /// Returns null when no offer matches or there are no offers. The inner loop scans ids from
    /// last to first and stops at the first match.
    /// </summary>
    public static OfferItem GetOfferItemFromKey(string selectedType)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();

        if (userdataManager == null || userdataManager.inventoryController == null)
        {
            Jets.LogError("GetAmountInInventory ERROR: userdataManager or inventoryController null!");
            return null;
        }

        var offers = userdataManager.inventoryController.buyablePowerups;
        if (offers == null) return null;

        PowerUpTypes powerupType = (PowerUpTypes)Enum.Parse(typeof(PowerUpTypes), selectedType);
        var selectedId = (int)powerupType;

        for (int index = 0; index < offers.Count; index++)
        {
            var offer = offers[index];
            var i = offer.itemsIds.Length;
            var hasKey = -1;

            while(--i > -1)
            {
                if(offer.itemsIds[i]==selectedId)
                {
                    hasKey = i;
                    break;
                }
            }
            if(hasKey != -1)
            return offer;
        }
        return null;
    }

    /// <summary>
    /// Outputs default to prices of 0 and not buyable. The first matching offer, found the same way
    /// as in GetOfferItemFromKey, sets both prices. A currency is buyable when the balance is at
    /// least the price: with 50 diamonds and a diamond price of 50, buyablePins is true, and a
    /// price of 0 is always affordable. If no offer matches, the defaults remain.
    /// </summary>
    public static void GetPricesForSelectorItem(string selectedType, out int pins, out int stamps, out bool buyablePins, out bool buyableStamps)
    {
        var userdataManager = Object.FindObjectOfType<UserDataManager>();

        if (userdataManager == null || userdataManager.inventoryController == null)
        {
            Jets.LogError("GetAmountInInventory ERROR: userdataManager or inventoryController null!");
        }

        var ivc = userdataManager.inventoryController;
        var offers = ivc.buyablePowerups;

        pins = 0;
        stamps = 0;
        buyableStamps = false;
        buyablePins = false;

        PowerUpTypes powerupType = (PowerUpTypes)Enum.Parse(typeof(PowerUpTypes), selectedType);
        var selectedId = (int)powerupType;

        for (int index = 0; index < offers.Count; index++)
        {
            var offer = offers[index];

            var i = offer.itemsIds.Length;
            var hasKey = -1;

            while(--i > -1)
            {
                if(offer.itemsIds[i]==selectedId)
                {
                    hasKey = i;
                    break;
                }
            }
            if (hasKey != -1)
            {
                pins = offer.diamondPrice;
                stamps = offer.stampsPrice;

                if (ivc.diamonds >= pins)
                    buyablePins = true;

                if (ivc.stamps >= stamps)
                    buyableStamps = true;

                return;
            }
        }

    }



    /// <summary>
    /// City text keys are CityTitle_ or CityDescription_ followed by the enum name.
    /// </summary>
    private static string GetCityTitle(CityType cityType)
    {
        return DictionaryManager.Instance.GetText("CityTitle_" + cityType.ToString(), true);
    }

    private static string GetCityDescription(CityType cityType)
    {
        return DictionaryManager.Instance.GetText("CityDescription_" + cityType.ToString(), true);
    }

   

    /// <summary>
    /// Looks the id up by position in the Enum.GetValues array, which is sorted by value. That
    /// position equals the numeric value only when the values run 0, 1, 2 without gaps. Ids at or
    /// past the end fall back to the first value.
    /// </summary>
    public static PowerUpTypes GetPowerupTypeOnId(int id)
    {
        var types = (PowerUpTypes[])Enum.GetValues(typeof(PowerUpTypes));
        if (id < types.Length) return types[id];
        else return types[0];
    }

    /// <summary>
    /// Powerup and mission text keys follow the same pattern: a fixed prefix followed by the enum
    /// name.
    /// </summary>
    public static string GetTitleOnPowerupType(PowerUpTypes type)
    {
        return DictionaryManager.Instance.GetText("PowerupTitle_" + type.ToString(), true);
    }

    public static string GetDescriptionOnPowerupType(PowerUpTypes type)
    {
        return DictionaryManager.Instance.GetText("PowerupDescription_" + type.ToString(), true);
    }

    public static string GetMissionTitle(MissionType mission)
    {
        return DictionaryManager.Instance.GetText("MissionTitle_" + mission.ToString(), true);
    }

    public static string GetMissionDescription(MissionType mission)
    {
        return DictionaryManager.Instance.GetText("MissionDescription_" + mission.ToString(), true);
    }

    public static string GetMissionIntroText(MissionType mission)
    {
        return DictionaryManager.Instance.GetText("MissionIntro_" + mission.ToString(), true);
    }

    /// <summary>
    /// ILAP has no combo texts. Other missions read a comma-separated dictionary entry and split it
    /// without trimming, so "a,b" gives two strings; a missing or empty entry gives null.
    /// </summary>
    public static string[] GetMissionComboTexts(MissionType missionType)
    {
        switch (missionType)
        {
            case MissionType.ILAP:
                return null;

            default:
                string combos = DictionaryManager.Instance.GetText("MissionCombo_" + missionType, true);
                if (string.IsNullOrEmpty(combos)) return null;
                else return combos.Split(',');

        }
    }
}
