/*
 * Mission handlers that plug into BaseMissionHandler, one per mission type, each setting its type
 * and intro sound before calling base.Initialize. The stamps handler counts blue stamp pickups and
 * reports the total as the score. The survival handler scores the distance flown along z from
 * where gameplay began and runs a countdown. Timer pickups extend the countdown, a revive restarts
 * it, and running out kills the player. The aerobatics and breakable handlers only configure which
 * world event and object type drive a WorldEventMissionHandler.
 */
using System.Collections;
using Object = UnityEngine.Object;
using UnityEngine;

public class StampsMissionHandler : BaseMissionHandler
{
	/// <summary>
	/// Running count of blue stamps collected; each counted pickup sends the new total through
	/// SetScore.
	/// </summary>
	private int score;

	public override void Initialize(MissionController parent, bool playIntro)
	{
		missionType = MissionType.collectStamps;
		missionIntroSound = "MissionIntroStamps";
		base.Initialize(parent, playIntro);
	}

	protected override void InitializeGameplayStart()
	{
	}

	protected override void UpdateMissionGameplay(float globalGameTime, float deltaGameTime)
	{
	}

	public override void NotifyMissionEvent(WorldEventType type, object sender, object customParam = null)
	{
        if (type == WorldEventType.playerPickup)
        {
            // The pickup info sits on the parent of the object that raised the event, so a sender
            // with no parent is ignored.
            Transform transform = (sender as GameObject).transform.parent;

            if (transform != null)
            {
                ResourcePickupInfo pickup = transform.GetComponent<ResourcePickupInfo>();

                if (pickup != null && pickup.classification == PickupClassification.stampBlue)
                {
                    score++;

                    SetScore(score);

                    // A popup shows on every 30th blue stamp, such as the 30th and 60th, and only
                    // when an incentives handler exists.
                    if ((score % 30) == 0 && incentivesHandler != null)
                    {
                        incentivesHandler.ShowMissionPopup(descriptor.hudIcon);
                    }
                }
            }
        }
    }
}

public partial class SurvivalMissionHandler : BaseMissionHandler
{
	private string extraTimeString = string.Empty;

	/// <summary>
	/// Distance is measured only along z, as the difference between the current z and this starting
	/// z, both truncated to int.
	/// </summary>
	private int startPos;

	private int currentPos;

	private float beforeIntervalMeters;

	/// <summary>
	/// Distance from the previous frame; the mission score is pushed only on frames where the
	/// distance grew.
	/// </summary>
	private float oldmeters;

	private float initialTime;

	private float timeAddedPerPickup;

	private int maxTime;

	private float currentTime;

	private bool timerRunning;

	private int previousRemainingSeconds;

	private bool useGlobalTime;

    private bool isInit; //prevents this code running before player is created

    private Animation timerAnim;

	public SurvivalMissionHandler()
	{
		missionType = MissionType.survival;
	}

	public override void Initialize(MissionController parent, bool playIntro)
	{
		missionIntroSound = "MissionIntroSurvival";
		// Assigned before base.Initialize, so the base class already sees these values while it
		// sets up.
		genericSpecialOverride = new PickupClassification[] { PickupClassification.missionTimer};
        base.Initialize(parent, playIntro);
    }

	protected override void InitializeGameplayStart()
	{
        startPos = (int)playerAirplane.position.z;

        isInit = true; //prevent update from running until isInit

        StartNewTimer();
	}

	private void StartNewTimer()
	{
		initialTime = GlobalGameplaySettings.Values.Missions.RaceTheClock.StartingTime;
		timeAddedPerPickup = GlobalGameplaySettings.Values.Missions.RaceTheClock.TimeAddedPerPickup;
		maxTime = GlobalGameplaySettings.Values.Missions.RaceTheClock.MaxTimePickedUp;
		useGlobalTime = GlobalGameplaySettings.Values.Missions.RaceTheClock.UseGlobalTime;
		// Each start, including the one after a revive, resets to the full starting time rather
		// than keeping what was left.
		currentTime = initialTime;
		timerRunning = true;

		if (guiState != null && guiState.hud != null && guiState.hud.timeAddedLabel != null)
		{
			guiState.hud.timeAddedLabel.text = string.Empty;
		}

		if (guiState != null && guiState.hud != null && guiState.hud.timerLabel != null)
		{
			timerAnim = guiState.hud.timerLabel.GetComponent<Animation>();
		}
	}

	public override void NotifyMissionEvent(WorldEventType type, object sender, object customParam = null)
	{
		base.NotifyMissionEvent(type, sender, customParam);

		// Timer pickups arrive with their ResourcePickupInfo in customParam, and only the
		// missionTimer classification adds time.
		if (type == WorldEventType.playerPickup && (customParam is ResourcePickupInfo) && (customParam as ResourcePickupInfo).classification == PickupClassification.missionTimer)
		{
			AddTime();
		}

		if (type == WorldEventType.playerRevived)
		{
			// Restarting also sets timerRunning back to true after TimeUp stopped it.
			StartNewTimer();
		}
	}

	protected override void UpdateMissionGameplay(float globalGameTime, float deltaGameTime)
	{
        if (isInit)
        {
            currentPos = (int)playerAirplane.position.z;

            int metersTotal = (int)(currentPos - startPos);

            if (metersTotal > oldmeters)
            {
                gameSessionDataController.missionScoreHandler.SetMissionScore(metersTotal, true);

                // For example, a popup shows when the distance reaches exactly 250 or 500 on a
                // frame where it increased.
                if ((metersTotal % 250) == 0 && incentivesHandler != null)
                {
                    incentivesHandler.ShowMissionPopup(descriptor.hudIcon);
                }
            }

            if (timerRunning)
            {
                // The setting picks which of the two time values is subtracted from the countdown
                // each frame.
                UpdateTimer((useGlobalTime) ? (globalGameTime) : (deltaGameTime));
            }

            oldmeters = metersTotal;
        }
	}

	/// <summary>
	/// Coroutine that shows the time-added label and waits frame by frame until its first available
	/// animation stops. It then hides the label again.
	/// </summary>
	private IEnumerator PlayAnimation()
	{
		guiState.hud.timeAddedLabel.gameObject.SetActive(true);

		Animation anim = guiState.hud.timeAddedLabel.GetComponent<Animation>();

		if (anim != null)
		{
			AnimationHelper.PlayFirstAvailableAnimation(anim);

			while(anim.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		guiState.hud.timeAddedLabel.gameObject.SetActive(false);
	}

	private void UpdateTimer(float dt)
	{
		currentTime -= dt;

		// The label rounds up, so it reads 00:00 while the time lies in (-1, 0]. Time runs out
		// about a second after that, for example at -1.02 but not at -0.4.
		if (currentTime <= -1)
		{
			TimeUp();
		}
		else
		{
			UpdateTimerLabel(currentTime);
		}
	}

	private void TimeUp()
	{
		Jets.Log("You ran out of time.");
        UpdateTimerLabel(0f);

		// Clearing this stops UpdateMissionGameplay from calling UpdateTimer, so TimeUp runs once
		// until a revive restarts the timer.
		timerRunning = false;

		//Kill local player
		playerController.Die();

		AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "TimesUp", 1.0f);
    }

	private void UpdateTimerLabel(float t)
	{
		// Rounding up makes 4.2 seconds show as 5, so the display reaches 0 only when no time is
		// left.
		int currentRemainingSeconds = Mathf.CeilToInt(t);

		// Animations and the warning sound are retriggered only when the whole-second value
		// changes. At 5 seconds or fewer, that means once per second rather than every frame.
		if (currentRemainingSeconds != previousRemainingSeconds)
		{
			if (currentRemainingSeconds <= 5)
			{
				//Start the Red pulsing
				AnimationHelper.PlayAnimationByPartialName(timerAnim, "TimeAlmostUp", playMode: PlayMode.StopAll);

				AudioManager.Instance.Play(AudioChannelIDX.GameSceneMusic, "TimeAlmostUp", 0.75f);
			}
			else
			{
				AnimationHelper.PlayAnimationByPartialName(timerAnim, "TimeCountdown", playMode: PlayMode.StopAll);
			}
		}

		previousRemainingSeconds = currentRemainingSeconds;

		if (guiState != null && guiState.hud != null && guiState.hud.timerLabel != null)
		{
			// For example, 125 seconds formats as "02:05 " followed by extraTimeString, which
			// starts empty.
			guiState.hud.timerLabel.text = string.Format("{0:00}:{1:00} {2}", currentRemainingSeconds / 60, currentRemainingSeconds % 60, extraTimeString);
		}
	}
}

public class AerobaticsMissionHandler : WorldEventMissionHandler
{
	public override void Initialize(MissionController parent, bool playIntro)
	{
		missionType = MissionType.aerobatics;
		missionIntroSound = "MissionIntroAerobatics";
		base.Initialize(parent, playIntro);
		// The triggers are set after base.Initialize, unlike the type and intro sound, which are
		// set before it.
		primaryEventTrigger = WorldEventType.flyThrough;
		primaryObjectTrigger = WorldEventObjectType.flyThroughObject;
		blobRange = 30f;
	}
}

public class BreakableObjectMissionHandler : WorldEventMissionHandler
{
	public override void Initialize(MissionController parent, bool playIntro)
	{
		missionType = MissionType.hitBreakables;
		missionIntroSound = "MissionIntroBox";
		base.Initialize(parent, playIntro);
		primaryEventTrigger = WorldEventType.breakObject;
		primaryObjectTrigger = WorldEventObjectType.breakableObject;
		blobRange = 0f;
	}
}
