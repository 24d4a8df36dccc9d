using UnityEngine;

/// <summary>
/// Creates the mission handler of the chosen mission type and drives it with game time through
/// its intro and gameplay; world events are handed on to it.
/// </summary>
public class MissionController : BaseController, IGameTimeListener
{
    public JetsGameState parent;

    private BaseMissionHandler missionHandler;

    public override void Awake()
    {
        base.Awake();
        GameplayAccesPoint.Instance.missionController = this;
    }

    /// <summary>
    /// The handler starts with its intro when the world has an intro chunk for the mission, else
    /// with gameplay at once. An unknown mission type starts nothing.
    /// </summary>
    public void StartMission(MissionType missionType, bool playIntro)
    {
        switch (missionType)
        {
            case MissionType.collectStamps:
                missionHandler = new StampsMissionHandler();
                break;
            case MissionType.survival:
                missionHandler = new SurvivalMissionHandler();
                break;
            case MissionType.aerobatics:
                missionHandler = new AerobaticsMissionHandler();
                break;
            case MissionType.hitBreakables:
                missionHandler = new BreakableObjectMissionHandler();
                break;
            case MissionType.hitAndRun_Pigeon:
                missionHandler = new HitAndRun_PigeonMissionHandler();
                break;
            case MissionType.allInOne:
                missionHandler = new AllInOneMissionHandler();
                break;
            default:
                Jets.LogError("No mission handler for mission type " + missionType);
                return;
        }

        missionHandler.Initialize(this, playIntro);
    }

    public MissionType GetCurrentMissionType()
    {
        return missionHandler != null ? missionHandler.missionType : MissionType.undefined;
    }

    public MissionFlowState GetCurrentMissionState()
    {
        return missionHandler != null ? missionHandler.flowState : MissionFlowState.intro;
    }

    public MissionDescriptor GetActiveDescriptor()
    {
        return missionHandler != null ? missionHandler.descriptor : null;
    }

    /// <summary>
    /// Called back by the handler when its gameplay starts: the plane takes off.
    /// </summary>
    public void StartGameplay()
    {
        parent.playerController.Play();
    }

    public void SkipIntro()
    {
        if (missionHandler != null)
        {
            missionHandler.SkipIntro();
        }
    }

    public void NotifyWorldEvent(WorldEventType type, object sender, object customParam)
    {
        if (missionHandler != null)
        {
            missionHandler.NotifyMissionEvent(type, sender, customParam);
        }
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime)
    {
        if (missionHandler != null)
        {
            missionHandler.UpdateGameTime(globalGameTime, deltaGameTime);
        }
    }

    void OnDestroy()
    {
        if (missionHandler != null && missionHandler.isActive)
        {
            missionHandler.Dispose();
        }
    }
}
