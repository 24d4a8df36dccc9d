/*
 * Central tuning values for the game, grouped into nested serializable classes and reached through
 * the static Values instance. The field initializers are the defaults in effect until SetXML swaps
 * in a deserialized instance. GetXML serializes the current values. LoadFromDisk and StoreToDisk
 * only move an encrypted XML string to and from PlayerPrefs. A typical round trip is GetXML then
 * StoreToDisk, and on a later start LoadFromDisk then SetXML.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalGameplaySettings
{
    //childs object are not referenced because the xml serialize will break these links.
    public AppEnvironmentSettings AppEnvironment = new AppEnvironmentSettings();
    /// <summary>
    /// Each group is a nested serializable class paired with an instance field, so callers read
    /// settings as Values followed by the group field and the setting.
    /// </summary>
    [Serializable]
    public class AppEnvironmentSettings
    {
        public string ITunesAppID = "YOUR_ITUNES_APP_ID";
        public string PlaystoreBundleID = "YOUR_PLAYSTORE_BUNDLE_ID";
        public string FacebookUrl = "https://www.facebook.com/examplegamepage";
    }
    public SocialShareInfoSettings SocialShareInfo = new SocialShareInfoSettings();
    [Serializable]
    public class SocialShareInfoSettings
    {
        public string WallPostLinkFacebook = "https://www.facebook.com/examplegame/";
        public string PictureSharingUrl = "https://share.example/facebook/images/";
        public string PictureSharingChallengeUrl = "share_challenge.png";
        public string PictureSharingWonUrl = "share_won.png";
        public string PictureSharingLostUrl = "share_lost.png";
    }
    public IapSettings IAP = new IapSettings();
    [Serializable]
    public class IapSettings
    {
        public int SmallWingsPackAmount = 100;
        public int MediumWingsPackAmount = 250;
        public int LargeWingsPackAmount = 850;
        public int WingsNeededForRevive = 5;
        public int WingsIncreaseForRevive = 5;
    }
    public InputSettings Input = new InputSettings();
    [Serializable]
    public class InputSettings
    {
        /// <summary>
        /// Each swipe threshold comes in two forms, one in centimetres and one named as a pixel
        /// fallback. Interface swipes are set longer than in-game ones: 0.7 cm against 0.4 cm, and
        /// 70 px against 50 px.
        /// </summary>
        public float InterfaceSwipeDistanceCM = 0.7f;
        public float InterfaceFallbackSwipeDistancePix = 70;
        public float DoubleTapTime = 0.65f;
        public float IngameSwipeDistanceCM = 0.4f;
        public float IngameFallbackSwipeDistancePix = 50;
    }
    public ColorInfoSettings Color = new ColorInfoSettings();
    [Serializable]
    public class ColorInfoSettings
    {
        /// <summary>
        /// Stored as Color32, so each channel is a byte; the main blue and the blue button share
        /// the same value.
        /// </summary>
        public Color32 RALTAVELMainBlue = new Color32(0, 161, 222, 255);
        public Color32 BtnGreen = new Color32(57, 181, 74, 255);
        public Color32 BtnBlue = new Color32(0, 161, 222, 255);
        public Color32 BtnRed = new Color32(190, 30, 45, 255);
        public Color32 GenericBrownDark = new Color32(78, 52, 53, 255);
        public Color32 GenericBrownLight = new Color32(239, 227, 209, 255);
    }

    public GameSpeedSettings GameSpeed = new GameSpeedSettings();
    [Serializable]
    public class GameSpeedSettings
    {
        public float StartGameSpeed = 0.9f;
        public float MaxGameSpeed = 2.75f;
        public float IncrementSpeedOverTime = 0.005f; //accelerationFactor
    }
    public WorldInfoSettings World = new WorldInfoSettings();
    [Serializable]
    public class WorldInfoSettings
    {
        public bool PickupHasShadows = false;
        public bool RemoveObjectsOnPlayerRespawn = false;
        public GeomtryLODGroup defaultLOD = GeomtryLODGroup.highEndSpecs;
        public float LowQualitySpawnMultiplier = 0.666F;
        public int UnitSize = 2;
        public bool RandomChunkFlipX = true;
        public float StartupSpawnDistanceMultiplier = 2F;
        /// <summary>
        /// Viewing distances fall from clouds at 45 to chunks at 35, then props, pickups and custom
        /// objects at 25 each.
        /// </summary>
        public float CloudsViewingDistance = 45;
        public float ChunkViewingDistance = 35;
        public float PropViewingDistance = 25;
        public float PickupViewingDistance = 25;
        public float CustomViewingDistance = 25;
        public float PlayerRespawnClearRange = 10;

        public float LayoutDifficultyStartupOffset = -50;
        public float LayoutDifficultyChangeDuration = 100;
        public float LayoutDifficultyRandomRange = 0.2f;
    }
    public SpeedBoostSettings SpeedBoost = new SpeedBoostSettings();
    [Serializable]
    public class SpeedBoostSettings
    {
        public float SpeedBoostFXDuration = 1.5f;
        public float SpeedBoostMotionDuration = 4f;
        public float SpeedBoostEaseInPercentage = 0.2f;
        public float SpeedBoostEaseOutPercentage = 0.5f;
        public float SpeedBoostZOffset = 4;
    }
    public BoostFOVSettings BoostFOV = new BoostFOVSettings();
    [Serializable]
    public class BoostFOVSettings
    {
        public bool UsePenalties = false;
        public float boostFOV = 35;
        public float boostFOVIncreaseRate = 7;
        public float boostFOVDecreaseRate = 0.8F;
    }
    public ActorsSettings Actors = new ActorsSettings();
    [Serializable]
    public class ActorsSettings
    {
        public float SpeedSlow = 0.3f;
        public float SpeedNormal = 0.4f;
        public float SpeedFast = 0.5f;
    }
    public MissionSettings Missions = new MissionSettings();
    [Serializable]
    public class MissionSettings
    {
        /// <summary>
        /// Mission groups nest one level deeper, for example
        /// Values.Missions.RaceTheClock.StartingTime.
        /// </summary>
        public HitAndRunSettings HitAndRun = new HitAndRunSettings();
        [Serializable]
        public class HitAndRunSettings
        {
            public float ClearZone = 6f;
            public float MinimalDistanceForNextTarget = 24;
            public float ClosestMoveToTargetBlobSize = 8f;
        }
        public RaceTheClockSettings RaceTheClock = new RaceTheClockSettings();
        [Serializable]
        public class RaceTheClockSettings
        {
            /// <summary>
            /// Clock values are whole numbers: starting time, per-pickup bonus and pickup cap
            /// default to 30, 5 and 30.
            /// </summary>
            public bool UseGlobalTime = false;
            public int StartingTime = 30;
            public int TimeAddedPerPickup = 5;
            public int MaxTimePickedUp = 30;
        }
    }
    public PowerUpSettings PowerUp = new PowerUpSettings();
    [Serializable]
    public class PowerUpSettings
    {
        /// <summary>
        /// The default list offers three power-up types. Each type group below has bronze, silver
        /// and gold values of 1, 2 and 3, with durations of 60, 60 and 120.
        /// </summary>
        public List<PowerUpTypes> AvailableTypes = new List<PowerUpTypes>() { PowerUpTypes.Multiplier, PowerUpTypes.Shield, PowerUpTypes.CoinMagnet };
        public MutiplierSettings Mutiplier = new MutiplierSettings();
        [Serializable]
        public class MutiplierSettings
        {
            public int BronzeValue = 1;
            public int SilverValue = 2;
            public int GoldValue = 3;
            public float Duration = 60;
        }
        public ShieldSettings Shield = new ShieldSettings();
        [Serializable]
        public class ShieldSettings
        {
            public int BronzeValue = 1;
            public int SilverValue = 2;
            public int GoldValue = 3;
            public float Duration = 60;
        }
        public StampsMagnetSettings StampsMagnet = new StampsMagnetSettings();
        [Serializable]
        public class StampsMagnetSettings
        {
            public int BronzeValue = 1;
            public int SilverValue = 2;
            public int GoldValue = 3;
            public float Duration = 120;
        }
    }
    public PickupSettings Pickup = new PickupSettings();
    [Serializable]
    public class PickupSettings
    {
        public int StampBlueValue = 1;
        public int WingSpawnDistance = 660;
    }
    public AirplaneMovementSettings AirplaneMovement = new AirplaneMovementSettings();
    [Serializable]
    public class AirplaneMovementSettings
    {
        public float forwardVelocity = 10f;
        public float followMaxRange = 1.1f;
        public float steeringSpeed = 7.5f;
        /// <summary>
        /// Written as products, these work out to 220 for bankingMagnitude and 2.6 for
        /// forwardDashAmount.
        /// </summary>
        public float bankingMagnitude = 110 * 2f;
        public float forwardDashAmount = 1.3f * 2f;
        public float dashMovementSpeed = 1f;
        public bool barrelRollComboUpOnly = true;
        public float barrelRollReactionTime = 0.35f;
        public float barrelRollDuration = 0.9f;
        public float barrelRollDurationMin = 0.35f;
        public float forceboosterFXDuration = 0.5f;
        public float turbulanceBankingPower = 10f;
        public float maxTurbulence = 1f;
        public float turbulanceDuration = 0.6f;      
    }

    /// <summary>
    /// SetXML replaces the whole shared object, so a reference kept to an old nested group, such as
    /// Values.World, keeps pointing at the old settings.
    /// </summary>
    public static GlobalGameplaySettings Values = new GlobalGameplaySettings();

    /// <summary>
    /// Throws on null or empty input; a deserialization that yields null leaves the current Values
    /// untouched.
    /// </summary>
    public static void SetXML(string xmlString)
    {
        if (string.IsNullOrEmpty(xmlString))
            throw new Exception("GlobalGameplaySettings - xml empty or null");

        GlobalGameplaySettings newValues = SerializeAndEncryptHelper.DeserializeXML<GlobalGameplaySettings>(xmlString);

        if (newValues != null)
            Values = newValues;
    }

    public static string GetXML()
    {        
        // Serializes whatever Values holds now, which is the defaults when SetXML was never
        // called.
        return SerializeAndEncryptHelper.SerializeXML(GlobalGameplaySettings.Values);
    }

    /// <summary>
    /// Returns the decrypted XML string without applying it, or null when the PlayerPrefs key is
    /// missing or holds an empty string; the caller passes the result to SetXML.
    /// </summary>
    public static string LoadFromDisk()
    {
        if (PlayerPrefs.HasKey("GlobalGameplaySettings") == false)
            return null;

        string data = PlayerPrefs.GetString("GlobalGameplaySettings");

        if (string.IsNullOrEmpty(data))
            return null;

        // Decryption uses the same shared helper key that StoreToDisk encrypts with.
        string dataDecrypt = SerializeAndEncryptHelper.DecryptData(data, SerializeAndEncryptHelper.EncryptionKEY);

        // In DevMode the full decrypted settings are written to the log.
        if (ApplicationGlobals.DevMode)
            Jets.LogWarning("GlobalGameplaySettings loaded from playerprefs: " + dataDecrypt);

        return dataDecrypt;
    }

    /// <summary>
    /// Expects XML such as GetXML returns. Empty input or an empty encryption result returns
    /// without writing, which leaves any earlier stored value in place.
    /// </summary>
    public static void StoreToDisk(string xmlData)
    {
        if (string.IsNullOrEmpty(xmlData))
            return;

        string data = SerializeAndEncryptHelper.EncryptData(xmlData, SerializeAndEncryptHelper.EncryptionKEY);

        if (string.IsNullOrEmpty(data))
            return;

        // Overwrites the single "GlobalGameplaySettings" entry that LoadFromDisk reads.
        PlayerPrefs.SetString("GlobalGameplaySettings", data);

        if (ApplicationGlobals.DevMode)
            Jets.LogWarning("GlobalGameplaySettings saved to playerprefs: " + data);        
    }
}
