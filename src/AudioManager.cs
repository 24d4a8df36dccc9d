/*
 * A singleton manager for game audio. Each clip plays on its own AudioSource, hosted on a new
 * GameObject placed under the manager (2D) or under an emitter transform (3D). The clip is wrapped
 * in an AudioClipData and registered in one AudioChannel held by the shared globalChannel. Awake
 * builds the channel root first, then loads the MixData table and the saved per-channel volume
 * multipliers, because both later steps read or create channels. Lookups scan every channel's clip
 * list by reflecting on an AudioClipData field name. Menu, gameplay, pause and penalty-filter
 * helpers drive the same Play path and keep references to the clips they may later fade, filter or
 * stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Centered AudioSource manager
/// </summary>
public class AudioManager : JITResourceLoader {
	/// <summary>
	/// When set, CreateClipData logs each time a mixage entry replaces the requested volume.
	/// </summary>
	public bool debugOnMixOverride;
	/// <summary>
	/// Set by the first Awake. Any later instance destroys itself, so callers reach the live
	/// manager through this field.
	/// </summary>
	public static AudioManager Instance = null;

	/// <summary>
	/// Root of all channels. Play, lookups and filtering all go through its channel dictionary, so
	/// it must be assigned before anything else in Awake touches channels.
	/// </summary>
	public AudioGlobalChannel globalChannel
	{
		get;
		private set;
	}

    /// <summary>
    /// Keyed by MixData.name and filled by ApplyMixage. PlayJets looks entries up here, and
    /// CreateClipData uses the entry's volume instead of the caller's whenever inUse is set.
    /// </summary>
    public Dictionary<string, MixData> mixage = new Dictionary<string, MixData>();

	/// <summary>
	/// Per-channel volume multipliers in the 0..1 range. They are persisted to PlayerPrefs as
	/// "audiochannel_&lt;index&gt;" and pushed onto live channels when set or loaded.
	/// </summary>
	public Dictionary<AudioChannelIDX, float> channelMaxVolumeOverride = new Dictionary<AudioChannelIDX, float>();

	//Special case for interacting with SoundObjectEmitter
	public static AirplaneAudioHandler airplaneAudio;
	public static CoinAudioHandler coinAudio;

    //Penalty filter
    private bool isPenaltyFilterActive;

    //Main menu theme, sound
    private string mainMenuTheme = "RALTAVELJetsMenu";
    private string gamePlayTheme = "RALTAVELJetsTheme1Loop";

    //Skip sound for xpbar and audio
    private bool skipXpBarSound;
    private bool skipCounterSound;

    //Special case, for playing with these effects for intro, mainTheme and mainmenuvolume
    private AudioClipData missionIntroData;
    private AudioClipData introClipData;
    private AudioClipData mainTheme;
    private AudioClipData mainMenuAudio;
    /// <summary>
    /// Holds the game theme's target volume captured in NotifyPauseGame, so NotifyResumeGame can
    /// fade back to the same level.
    /// </summary>
    private float mainMenuVolume;

    //Mainmenu defines
    private float mainMenuLowPassCutoff = 2750;
    private float mainMenuLowPassResonance = 1;

    //Filter setting
    private float normalCutoffFrequency = 22000f;
    private float penaltyCutoffFrequency = 1000f;

    //Filter preferences variables
    private float currentCutoffFrequency = 22000;
	/// <summary>
	/// The filter fields start settled at the normal cutoff with filterTargetReached true, so
	/// UpdateFilter does nothing until SetPenaltyFilter changes the target.
	/// </summary>
	private float targetCutoffFrequency = 22000;
	private float filterSpeed = 2f;
	private bool filterTargetReached = true;

    /// <summary>
    /// The duplicate check comes before base.Awake, so a second instance never initialises the base
    /// loader before destroying itself.
    /// </summary>
    public override void Awake() {
	    if (Instance != null) {
		    Destroy(gameObject); //Delete self (dont want to have multiple instances)
			return;
	    }

	    Instance = this;
		base.Awake();

	    // Must precede LoadChannelVolumeMultipliers, which calls GetAudioChannel and so reads and
	    // creates entries in this channel root.
	    globalChannel = new AudioGlobalChannel();

	    LoadMixage();
	    LoadChannelVolumeMultipliers();

	    DontDestroyOnLoad(gameObject);

	    InitAudioHandlers();
    }

    private void Update()
    {
		// Advances every channel's volume fades by one step per frame. The null guard covers any
		// call made before Awake has built the root.
		if (globalChannel != null) globalChannel.TrickleVolume(1f);
    }

    /// <summary>
    /// Reads the MixDataContainer asset from Resources. If it is missing, a warning is logged and
    /// the existing mixage dictionary is kept unchanged.
    /// </summary>
    public void LoadMixage ()
    {
        MixDataContainer container = Resources.Load<MixDataContainer>("Audio/MixDataContainer");
        
        if (container != null) ApplyMixage(container.arr);
        else Jets.LogWarning("MixDataContainer could not be found.");
    }

    /// <summary>
    /// Replaces the whole table rather than merging into it. Dictionary.Add throws on two entries
    /// with the same name, so names in the array must be unique.
    /// </summary>
    public void ApplyMixage(MixData[] arr)
    {
        mixage = new Dictionary<string, MixData>();

        for (int i = 0; i < arr.Length; i++)
            mixage.Add(arr[i].name, arr[i]);
    }

    /// <summary>
    /// Unlike Play, this does not return early when the global individual volume is zero. The host
    /// object is parented to the emitter at local zero, so the sound follows it. maxDistance
    /// defaults to 0 and is written after CreateClipData has already started playback.
    /// </summary>
    public AudioClipData Play3D (AudioChannelIDX channelIdx, string name, Transform emitter, float maxDistance = 0, float targetVolume = 1, bool loop = false, float fadeSpeed = 0, float pitch = 1)
	{
        if (!enabled) return null;

        AudioClip clip = (AudioClip)GetAssetByKey(name, true);

		if (clip != null) {
			GameObject go = new GameObject("audio 3D");
            go.transform.parent = emitter;
            go.transform.localPosition = Vector3.zero;
            
            AudioClipData data = CreateClipData (clip, go, channelIdx, name, targetVolume, loop, fadeSpeed, pitch);
            data.source.maxDistance = maxDistance;

            globalChannel.GetChannels() [channelIdx].AddClip (data);
            return data;
		} else {
            Jets.LogWarning ("AudioManager3D.Play: Clip not found: " + name);
			return null;
		}
	}

    public AudioClipData Play(AudioChannelIDX channelIdx, string resourceName, float targetVolume = 1.0f, bool loop = false, float fadeSpeed = 0f, float pitch = 1f)
    {

        if (!enabled) return null;

		// A muted global level means no source is created at all, and the method returns null.
		// Callers such as the coroutines and PlayMainMenuAudio must therefore tolerate a null
		// result.
		if(globalChannel.GetInvidualVolume() == 0) return null;

		AudioClip clip = (AudioClip)GetAssetByKey(resourceName, true);

		if (clip != null) {
			GameObject soundHolder = new GameObject("audio");
            soundHolder.transform.parent = transform;
            AudioClipData data = CreateClipData(clip, soundHolder, channelIdx, resourceName, targetVolume, loop, fadeSpeed, pitch);
			globalChannel.GetChannels()[channelIdx].AddClip(data);
			return data;
		} else {
            Jets.LogWarning("AudioManager.Play: Clip not found: " + resourceName);
			return null;
		}
	}

	/// <summary>
	/// Both Play paths parent the host object before calling this method. That ordering is
	/// required, because parentInstanceID reads the host's parent transform. The channel is created
	/// on demand, so any AudioChannelIDX works here.
	/// </summary>
	protected AudioClipData CreateClipData (AudioClip clip, GameObject parent, AudioChannelIDX channelIdx, string resourceName, float targetVolume, bool loop, float fadeSpeed, float pitch) {

		if (!globalChannel.GetChannels().ContainsKey(channelIdx)) {

			CreateAudioChannel(channelIdx);
		}

	    if (mixage.ContainsKey(resourceName))
	    {
		    // An entry that exists but has inUse false is ignored, and the caller's targetVolume
		    // stands.
		    if (mixage[resourceName].inUse) {

			    //Mixage found for audio name in mixage dictionary!

			    if (debugOnMixOverride) Jets.Log("Mixage found for: " + resourceName);

			    MixData mixData = mixage[resourceName];
			    targetVolume    = mixData.volume;
		    }
	    }

	    AudioSource source = parent.AddComponent<AudioSource>();

		source.clip = clip;
	    // With a positive fadeSpeed the source starts silent and SetTargetVolume below ramps it
	    // up. With zero or a negative value it starts directly at targetVolume.
	    source.volume = fadeSpeed <= 0.0f ? targetVolume : 0.0f;
		source.loop = loop;
		source.pitch = pitch;
	    source.Play();

	    AudioClipData data = new AudioClipData();
	    data.resourceName = resourceName;
	    data.parentInstanceID = parent.gameObject.transform.parent.GetInstanceID();
		// The id combines the resource name and the parent's instance ID. Example: resource "X"
		// under a parent with instance ID 1234 gives "X:1234", and the host object is renamed
		// "audio: X:1234". Two copies of one clip under one parent share an id, so GetClipById
		// returns only the first one found.
		data.id = resourceName + ":" + data.parentInstanceID;

		parent.name += ": " + data.id;

	    data.source = source;
		data.birthTimeStamp = Time.realtimeSinceStartup;
	    data.SetTargetVolume(targetVolume, fadeSpeed);

		data.parentChannel = globalChannel.GetChannels()[channelIdx];

	    // Runs one TrickleVolume step immediately, in the same call that starts the clip.
	    Update();

		return data;
	}

	/// <summary>
	/// Walks every enum value through GetAudioChannel, so channels that never existed are created
	/// just to be destroyed.
	/// </summary>
	public void DestroyAllExcistingAudio()
	{
		AudioChannelIDX[] idxs = (AudioChannelIDX[])Enum.GetValues(typeof(AudioChannelIDX));

		foreach (AudioChannelIDX idx in idxs) {
			GetAudioChannel(idx).Destroy();
		}
	}

	public List<AudioClipData> GetClipsByParentInstanceId(int parentInstanceId)
	{
		return GetClipsByVariable("parentInstanceID", parentInstanceId);
	}

	public AudioClipData GetClipByParentInstanceId(int parentInstanceID)
	{
		return GetClipByVariable("parentInstanceID", parentInstanceID);
	}

	public bool IsPlayingCheckByResourceName(string resourceName)
	{
		return GetClipByResourceName(resourceName) != null;
	}

    public bool IsPlayingCheckById(string id)
    {
        return GetClipById(id) != null;
    }

    public AudioClipData GetClipById(string id)
    {
	    return GetClipByVariable("id", id);
    }

	public AudioClipData GetClipByResourceName(string resourceName)
	{
        return GetClipByVariable("resourceName", resourceName);
	}

	public List<AudioClipData> GetClipsByResourceName(string resourceName)
	{
		return GetClipsByVariable("resourceName", resourceName);
	}

	/// <summary>
	/// var must name a public field of the clip object's runtime type. GetField returns null for
	/// any other name, and GetValue then throws. Channels are searched in dictionary order, and the
	/// first match wins. A miss logs a warning and returns null, which also happens on every
	/// routine IsPlaying check that finds nothing.
	/// </summary>
	protected AudioClipData GetClipByVariable(string var, object value)
	{
        foreach (KeyValuePair<AudioChannelIDX, AudioChannel> channel in globalChannel.GetChannels())
        {
            AudioClipData a = channel.Value.GetClips().Find(item =>
            {
                return item.GetType().GetField(var).GetValue(item).Equals(value);
            });

            if (a != null) return a;
        }

        Jets.LogWarning("GetClip " + var + " by " + value + " not found!");
        return null;
	}

	/// <summary>
	/// Unlike GetClipByVariable, this skips clips whose field is null instead of calling Equals on
	/// it. It collects matches from every channel and returns an empty list, never null, when none
	/// match.
	/// </summary>
	protected List<AudioClipData> GetClipsByVariable(string var, object value)
	{
        List<AudioClipData> crossChannelList = new List<AudioClipData>();

        foreach (KeyValuePair<AudioChannelIDX, AudioChannel> channel in globalChannel.GetChannels())
        {
            foreach (AudioClipData item in channel.Value.GetClips())
            {
                object o = item.GetType().GetField(var).GetValue(item);

                if (o != null && o.Equals(value))
                    crossChannelList.Add(item);
            }
        }

        return crossChannelList;
	}

    //--Audio Volume and Channel methods--

    public AudioChannel GetAudioChannel(AudioChannelIDX channelIdx)
    {
        if (!globalChannel.GetChannels().ContainsKey(channelIdx)) {
			return CreateAudioChannel(channelIdx);
		}
		return globalChannel.GetChannels()[channelIdx];
    }

    /// <summary>
    /// A new channel picks up its saved multiplier from PlayerPrefs, or 1 if none is stored. Asking
    /// for an existing channel only logs, and the stored channel is returned with its targetVolume
    /// left unchanged.
    /// </summary>
    public AudioChannel CreateAudioChannel(AudioChannelIDX channelIdx, float targetVolume = 1)
    {
        if (!globalChannel.GetChannels().ContainsKey(channelIdx)) {
			string key = "audiochannel_" + ((int)channelIdx);
			float volumeMultiplier = 1f;
			if(PlayerPrefs.HasKey(key)) {
				volumeMultiplier = PlayerPrefs.GetFloat(key);
			}

            globalChannel.GetChannels().Add(channelIdx, new AudioChannel(globalChannel, channelIdx, targetVolume, volumeMultiplier));
        }
        else
        {
            Jets.Log("AudioManager.CreateChannel: Channel already exists: " + channelIdx);
        }

		return globalChannel.GetChannels()[channelIdx];
    }

    /// <summary>
    /// Clamps first. For example, 1.4 becomes 1 and -0.2 becomes 0. The value is recorded in the
    /// override table, applied to the live channel (created if needed), and saved. An empty or null
    /// channel list changes nothing and saves nothing.
    /// </summary>
    public void SetAudioChannelVolumeMultiplier(float volumeMultiplier, params AudioChannelIDX[] channels) {
        if (channelMaxVolumeOverride == null || channels == null || channels.Length == 0) return;

        volumeMultiplier = Mathf.Clamp01(volumeMultiplier);

        foreach (AudioChannelIDX channel in channels) {
            if (channelMaxVolumeOverride.ContainsKey(channel))
                channelMaxVolumeOverride[channel] = volumeMultiplier;
            else
                channelMaxVolumeOverride.Add(channel, volumeMultiplier);

            AudioChannel chann = GetAudioChannel(channel);
            if (chann != null) chann.volumeMultiplier = volumeMultiplier;
        }

        SaveChannelVolumeMultipliers();
    }

    private void SaveChannelVolumeMultipliers() {
        if (channelMaxVolumeOverride == null) return;

        // "audiochannels" records the highest channel index ever saved, never lowered. Example:
        // with a stored 3 and overrides for channels 2 and 5, it becomes 5. The loader relies on
        // this bound.
        int maxAmountChannels = 0;

        if (PlayerPrefs.HasKey("audiochannels")) maxAmountChannels = PlayerPrefs.GetInt("audiochannels");

        foreach (KeyValuePair<AudioChannelIDX, float> pair in channelMaxVolumeOverride) {
            PlayerPrefs.SetFloat("audiochannel_" + ((int) pair.Key), pair.Value);
            maxAmountChannels = Mathf.Max(maxAmountChannels, (int) pair.Key);
        }

        PlayerPrefs.SetInt("audiochannels", maxAmountChannels);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rebuilds the table from scratch by probing every index from 0 to the stored maximum
    /// inclusive. Only indexes with a saved key are added, and each one creates its channel if the
    /// channel does not exist yet.
    /// </summary>
    private void LoadChannelVolumeMultipliers() {
        channelMaxVolumeOverride = new Dictionary<AudioChannelIDX, float>();

        if (!PlayerPrefs.HasKey("audiochannels")) return;

        int maxChannels = PlayerPrefs.GetInt("audiochannels");

        for (int i = 0; i <= maxChannels; i++) {

            string key = "audiochannel_" + i;

            if (PlayerPrefs.HasKey(key)) {
                float val = PlayerPrefs.GetFloat(key);
                AudioChannelIDX channel = (AudioChannelIDX) i;

                channelMaxVolumeOverride.Add(channel, val);

                AudioChannel chann = GetAudioChannel(channel);
                if (chann != null) chann.volumeMultiplier = val;
            }
        }
    }
     
    //--Audio special functions/commands/variables for gameplay --

    private void InitAudioHandlers()
    {
        // Both handlers are static, so they are replaced on every successful Awake and shared with
        // code outside the manager.
        airplaneAudio = new AirplaneAudioHandler();
	    coinAudio = new CoinAudioHandler();

		airplaneAudio.Initialize();
		coinAudio.Initialize();
    }

    //--Audio Main menu--
    public void PlayGoOnButtonSound()
    {
		Play(AudioChannelIDX.InterfaceFX, "ButtonBlue");
    }

    public void PlayLockButtonSound()
    {
        Play(AudioChannelIDX.InterfaceFX, "IconLocked");
    }

    public void PlayAcceptButtonSound()
    {
		Play(AudioChannelIDX.InterfaceFX, "ButtonConfirm");
    }

    public void PlayDeclineButtonSound()
    {
		Play(AudioChannelIDX.InterfaceFX, "ButtonDecline");
    }

    public void PlayToggleSound()
    {
		Play(AudioChannelIDX.InterfaceFX, "ButtonCheckbox");
    }

    public void PlaySwipeSound()
    {
		Play(AudioChannelIDX.InterfaceFX, "SelectModus");
    }

    /// <summary>
    /// Plays the menu theme only if no clip with that resource name is already registered. This
    /// prevents a second overlapping loop when called repeatedly, for example from
    /// PlayGameOverAudio.
    /// </summary>
    public void NotifyPlayMainMenuAudio() {

        mainMenuAudio = GetClipByResourceName(mainMenuTheme);
	    if (mainMenuAudio != null) return;

		PlayMainMenuAudio(AudioChannelIDX.MainMenu);
	}

    /// <summary>
    /// Looks the clip up again rather than trusting the cached field, then stops it with a fade
    /// argument of 1.
    /// </summary>
    public void NotifyStopMainMenuAudio() {

        mainMenuAudio = GetClipByResourceName(mainMenuTheme);
        if (mainMenuAudio == null) return;

		mainMenuAudio.Stop(1f);
    }

    /// <summary>
    /// Always loops. It also overwrites mainMenuAudio, which NotifyResumeGame later fades out.
    /// </summary>
    private void PlayMainMenuAudio(AudioChannelIDX channel, float volume = 0.7f, float fadeSpeed = 0.0f) {
		mainMenuAudio = Play(channel, mainMenuTheme, volume, true, fadeSpeed);
    }

    /// <summary>
    /// Values other than 0, 1 and 2 play nothing. Values 1 and 2 play the same pair of clips
    /// together.
    /// </summary>
    public void PlayUnlockSound(int unlock)
    {
        if (unlock == 0) //Unlock mission
        {
            Play(AudioChannelIDX.InterfaceFX, "UnlockMission");
        }
        else if (unlock == 1) //Unlock rank
        {
            Play(AudioChannelIDX.InterfaceFX, "UnlockRank");
            Play(AudioChannelIDX.InterfaceFX, "UnlockMissionScreen");
        }

        else if (unlock == 2) //Unlock rank/mission
        {
            Play(AudioChannelIDX.InterfaceFX, "UnlockRank");
            Play(AudioChannelIDX.InterfaceFX, "UnlockMissionScreen");
        }
    }

    public void PlayLockedSound()
    {
		Play(AudioChannelIDX.InterfaceFX, "IconLocked");
    }

	/// <summary>
	/// If the fill sound is already registered, the call is ignored rather than restarting the
	/// timer. Otherwise the skip flag is cleared before the coroutine starts.
	/// </summary>
	public void PlayXPBarFillSound(float duration)
	{
        if (IsPlayingCheckByResourceName("XPBarFillingUp")) return;

        skipXpBarSound = false;
        StartCoroutine(PlayXPSound(duration));
	}

	public void PlayCounterLoopSound(float duration)
	{
        if (IsPlayingCheckByResourceName("CounterLoop")) return;

        skipCounterSound = false;
        StartCoroutine(PlayCounterLoop(duration));
	}

    /// <summary>
    /// Polls once per frame until the accumulated deltaTime reaches duration or SkipXPSound sets
    /// the flag, then stops the clip with no fade. Example: duration 1.5 at 60 fps stops it after
    /// about 90 frames.
    /// </summary>
    IEnumerator PlayXPSound(float duration)
    {
        AudioClipData audioData = Play(AudioChannelIDX.InterfaceFX, "XPBarFillingUp");

        float t = 0.0f;
        while (t < duration && !skipXpBarSound)
        {
            t += Time.deltaTime;
            yield return null;
        }

        if (audioData != null) audioData.Stop(0f);
    }

    /// <summary>
    /// Same timing as PlayXPSound, but the clip loops, so it only ends through the Stop call at the
    /// end of the coroutine.
    /// </summary>
    IEnumerator PlayCounterLoop(float duration)
    {
        AudioClipData audioData = Play(AudioChannelIDX.InterfaceFX, "CounterLoop", 1.0f, true);

        float t = 0.0f;

        while (t < duration && !skipCounterSound)
        {
            t += Time.deltaTime;
            yield return null;
        }

        if (audioData != null) audioData.Stop(0f);
    }

    public void SkipXPSound()
    {
        skipXpBarSound = true;
    }

    public void SkipCounterSound()
    {
        skipCounterSound = true;
    }

    //--Audio powerup gameplay--
    public void StartPowerupSound()
    {
        // The sound keys are built from the PowerUpTypes value's string form. Each power-up type
        // therefore needs matching "Button_", "Loop_" and "Cooldown_" assets.
        PowerUpTypes powerUp = GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.powerupType;
        string powerUpActiveSound = "Button_Powerup_" + powerUp;
        string powerUpLoopSound = "Loop_Powerup_" + powerUp;

		// The activation sound fades in with speed 1, while the loop starts at full volume with no
		// fade.
		Play(AudioChannelIDX.GameSceneFX, powerUpActiveSound, 1.0f, false, 1f);

		Play(AudioChannelIDX.GameSceneFX, powerUpLoopSound, 1.0f, true);
    }
    public void StopPowerupSound()
    {
        PowerUpTypes powerUp = GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.powerupType;
        string powerUpLoopSound = "Loop_Powerup_" + powerUp;
        string powerUpCooldownSound = "Cooldown_Powerup_" + powerUp;

		// Finds the first registered loop clip with that name. If several loops were started, the
		// others keep playing.
		AudioClipData audioData = GetClipByResourceName(powerUpLoopSound);
		if (audioData != null)
		{
			audioData.Stop(0f);
		}

		Play(AudioChannelIDX.GameSceneFX, powerUpCooldownSound);
    }

    //--Audio combo gameplay--
    public void ComboGainedSound()
    {
		Play(AudioChannelIDX.GameSceneFX, "GainCombo");
    }

    public void ComboLostSound()
    {
        Play(AudioChannelIDX.GameSceneFX, "LooseCombo");
    }

    //--Audio player scores--

    public void PlayGameOverAudio()
    {
        Play(AudioChannelIDX.GameSceneFX, "Endscreen");

        NotifyPlayMainMenuAudio();
    }

    //--Audio intro--
    public void NotifyStartIntro(String missionIntroSound)
    {
        if (!String.IsNullOrEmpty(missionIntroSound)) {
            missionIntroData = Play(AudioChannelIDX.GameSceneFX, missionIntroSound);
        }
    }

    //--Audio Gameplay Start--
    public void NotifyMissionGameplayStart(string missionStartSound)
    {
		// Started by string name so that NotifyLeaveGameWorld can stop it with
		// StopCoroutine(string). In Unity that overload only stops coroutines started by name.
		StartCoroutine("ChangeBackgroundMusic");

        if (!String.IsNullOrEmpty(missionStartSound)) {
	        Play(AudioChannelIDX.GameSceneMusic, missionStartSound);
        }
    }

    public void NotifySkipIntro()
    {
		if(missionIntroData != null) missionIntroData.Stop(0f);
    }

    //--Audio Gameplay--
    public void NotifyPauseGame()
    {
        // The theme's current target volume is saved before it is faded to 0, so resume can
        // restore it. A disposed theme is skipped.
        if (mainTheme != null && !mainTheme.isDisposed) {
            mainMenuVolume = mainTheme.GetTargetVolume();
            mainTheme.SetTargetVolume(0f, 0.5f);
        }

        // The menu theme is started on the game music channel at 0.35 with fade speed 0.5, so it
        // fades in while the game theme fades out.
        PlayMainMenuAudio(AudioChannelIDX.GameSceneMusic, 0.35f, 0.5f);
    }

    public void NotifyResumeGame()
    {
        //Only Continue GameMode has ingame (in-world) continue screen
        //so the following code is only relevant for Continue GameMode
        if (mainTheme != null && !mainTheme.isDisposed)
        {
            mainTheme.SetTargetVolume(mainMenuVolume, 0.5f);
        }

        //If there is no mainMenuAudio assigned we also have not to stop a non existance mainmenuaudio clip
        if (mainMenuAudio != null && !mainMenuAudio.isDisposed) {
            // Setting killOnZeroVolume before the fade lets the menu clip be removed once it
            // reaches silence instead of lingering at zero.
            mainMenuAudio.killOnZeroVolume = true;
            mainMenuAudio.SetTargetVolume(0f, 0.5f);
        }
    }

    public void NotifyLeaveGameWorld()
    {
        StopCoroutine("ChangeBackgroundMusic");
    }

    /*
		Score added in points HUD
		*/
    public void PlayScoreIncreasedAudio()
    {
		Play(AudioChannelIDX.GameSceneMusic, "MissionScoreIncrement");
    }

	public void AddFilterToMainTheme()
	{

		Jets.Log("Add filter");

	    if (mainTheme != null)
	        mainTheme.ApplyLowPassFilter(mainMenuLowPassCutoff, mainMenuLowPassResonance);
	}
	public void RemoveFilterFromMainTheme()
	{
		Jets.Log("Remove filter");

	    if (mainTheme != null)
	        mainTheme.RemoveFilter(typeof (AudioLowPassFilter), false);
	}

    IEnumerator ChangeBackgroundMusic()
    {
		// The game theme key is preloaded and the coroutine waits to the end of the frame before
		// Play fetches it.
		PreloadKeys(new String[] {gamePlayTheme}, true);
        yield return new WaitForEndOfFrame();

        //No need to check for mixage, because we preload this asset for usage..
        mainTheme = Play(AudioChannelIDX.GameSceneMusic, gamePlayTheme, 0.8f, true);
    }

    //--Jets: Default audio player methods

    public void PlayJets(String key) {
        
        // Only the channel and name come from the entry. The volume still comes from
        // CreateClipData's inUse override, while loop, fade and pitch stay at Play's defaults.
        if (!mixage.ContainsKey(key))
        {
            Jets.LogWarning("Cannot find audio mixage for key: " + key + " - will not play sound");
            return;
        }

        MixData data = mixage[key];
        Play(data.channelId, data.name);
    }

    /// <summary>
    /// Collects every mixage entry of the requested type and passes a random number between 0 and 1
    /// to GetElementByRange to select the entry to play.
    /// </summary>
    public void PlayJets(JetsAudioTypes type)
    {
        List<MixData> possibilities = new List<MixData>();

        foreach (KeyValuePair<string, MixData> element in mixage) {
            if (element.Value.type == type) possibilities.Add(element.Value);
        }

        if (possibilities.Count == 0) {
            Jets.LogWarning("Cannot find audio data of type: " + type + " - will not play sound");
            return;
        }

        MixData data = possibilities.GetElementByRange(UnityEngine.Random.Range(0f, 1f));
        Play(data.channelId, data.name);
    }

    /// <summary>
    /// Passes every MixData field straight to Play. No mixage lookup happens here, except that
    /// CreateClipData may still swap the volume if an inUse entry shares the name.
    /// </summary>
    public void PlayJets(MixData data) {
        Play(data.channelId, data.name, data.volume, data.loop, data.fade, data.pitch);
    }

    public void PlayJets3D(String key, Transform emitter, float maxDistance = 0) {
     
        if (!mixage.ContainsKey(key))
        {
            Jets.LogWarning("Cannot find audio mixage for key: " + key + " - will not play sound");
            return;
        }

        MixData data = mixage[key];
        Play3D(data.channelId, data.name, emitter, maxDistance);
    }

    public void PlayJets3D(JetsAudioTypes type, Transform emitter, float maxDistance = 0)
    {
        List<MixData> possibilities = new List<MixData>();

        foreach (KeyValuePair<string, MixData> element in mixage) {
            if (element.Value.type == type) possibilities.Add(element.Value);
        }

        if (possibilities.Count == 0) {
            Jets.LogWarning("Cannot find audio mixage for type: " + type + " - will not play sound");
            return;
        }

        MixData data = possibilities.GetElementByRange(UnityEngine.Random.Range(0f, 1f));
        Play3D(data.channelId, data.name, emitter, maxDistance);
    }

    public void PlayJets3D(MixData data, Transform emitter, float maxDistance = 0)
    {
        Play3D(data.channelId, data.name, emitter, maxDistance, data.volume, data.loop, data.fade, data.pitch);
    }

    #region Filter voor powerup gameplay

    /// <summary>
    /// The target cutoff is applied to the global channel at once, and the lerp state is flagged as
    /// unsettled so that UpdateFilter steps currentCutoffFrequency toward the new target.
    /// </summary>
    public void SetPenaltyFilter(bool doApply)
	{
		if (doApply)
		{
			filterTargetReached = false;
			isPenaltyFilterActive = true;

			targetCutoffFrequency = penaltyCutoffFrequency;

			// Low pass penalty
			globalChannel.ApplyLowPassFilter(penaltyCutoffFrequency);
		}
		else
		{
			filterTargetReached = false;
			isPenaltyFilterActive = false;
			targetCutoffFrequency = normalCutoffFrequency;

			//no low pass filter
			globalChannel.ApplyLowPassFilter(normalCutoffFrequency);
		}
	}
		
	/// <summary>
	/// Each call moves the cutoff a fraction deltaTime times filterSpeed of the remaining gap.
	/// Example: from 22000 toward 1000 with deltaTime 0.02 and speed 2, the fraction is 0.04, so
	/// 22000 - 21000 * 0.04 = 21160.
	/// </summary>
	internal void UpdateFilter()
	{
		if (filterTargetReached) return;

		//low pass filter is used with the penalty effect
		//this is a bit tricky because we need to change the cutoff frequency from high to low and vice versa
		//we use linear interpolation for that

		currentCutoffFrequency = Mathf.Lerp(currentCutoffFrequency, targetCutoffFrequency, Time.deltaTime * filterSpeed);

		//we need a marginal value in which range the frequency just can be in
		float margin = 10;

        //Apply changes for filter target frequency
	    if ((currentCutoffFrequency <= (penaltyCutoffFrequency + penaltyCutoffFrequency / margin) && isPenaltyFilterActive) ||
	        (currentCutoffFrequency >= (normalCutoffFrequency - normalCutoffFrequency / margin) && !isPenaltyFilterActive))
	    {
	        //we need to set the frequency exactly since other calls to this class
	        //are using filterTargetReached to avoid to calculate the lerp constantly
	        filterTargetReached = true;
			// The snap only updates the stored value. The global filter keeps the last value sent
			// to it, either the previous lerp step or SetPenaltyFilter's immediate target.
			currentCutoffFrequency = targetCutoffFrequency;
	    }
	    else
	    {
		    globalChannel.ApplyLowPassFilter(currentCutoffFrequency);
	    }
	}
	#endregion
}

/// <summary>
/// Struct with the audio mix data. This struct is by default defined in the MixDataContainer, a scriptable object.
/// </summary>
[Serializable]
public struct MixData {
	public string name, path;
	public float volume, fade, pitch;
	public bool loop, inUse;
	public string[] folder;
	public JetsAudioTypes type;
	public AudioChannelIDX channelId;

    /// <summary>
    /// These are defaults for a fresh entry: full volume, no fade, normal pitch, not looping, on
    /// the Default channel. inUse is false, so the entry does not override volumes until enabled.
    /// </summary>
    public MixData (string key) {
        name    = key;
        volume  = 1f;
        fade    = 0f;
        pitch   = 1f;
        loop    = false;
        path    = String.Empty;
        inUse   = false;
        folder  = new string[0];
        type    = JetsAudioTypes.Custom;
        channelId = AudioChannelIDX.Default;
    }
}

/// <summary>
/// Scriptable object that holds an array of mix datas. AudioManager uses this scriptable object by default to load the mix data and apply it to the sound manager.
/// </summary>
[Serializable]
public class MixDataContainer : ScriptableObject
{
    [SerializeField]
    public MixData[] arr;
}
//--Backend objects

public class JsonResponse
{
	public int res;
	public object api;
	public object version;
	public object payload;
	public object msg;

	/// <summary>
	/// msg is not included in the returned text.
	/// </summary>
	public override string ToString()
	{
		return "Status=" + res + ", Api=" + api + ", Version=" + version + ", Payload=" + payload;
	}
}

/// <summary>
/// Field names match the keys of the parsed backend reply.
/// </summary>
public class response
{
	public string status;
	public string version;
	public DataHolder data;

	public override string ToString()
	{
		return "Status=" + status + ", Version=" + version + ", data=" + data;
	}
}

public class DataHolder
{
	public BackendData BackendData;
}

public class TweakableValue
{
	public string Key;
	public string Value;
}

/// <summary>
/// A list of key-value string pairs carried under DataHolder.BackendData.
/// </summary>
public class BackendData
{
	public List<TweakableValue> TweakableValues;
}
