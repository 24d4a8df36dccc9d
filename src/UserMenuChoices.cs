/// <summary>
/// What the player picked for the next game, and the opponent when it is a challenge.
/// </summary>
public class UserMenuChoices
{
    public CityType cityType;
    public MissionType missionType;
    public PowerUpTypes powerupType;
    public bool isChallenger;
    public string opponentGigyaID;
    public GameSessionData opponentGameSession;
}
