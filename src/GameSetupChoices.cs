
/// <summary>
/// Holds menu choices, a lock flag and a newly unlocked mission type.
/// </summary>
public class GameSetupChoices
{
	public UserMenuChoices menuChoices;

	public bool lockChanges;

	public MissionType userUnlockedNewMission;
}
