/// <summary>
/// Result of one game, of the player or of the challenge's opponent.
/// </summary>
public class GameSessionData
{
    public MissionType missionType;
    public PowerUpTypes powerupType;
    public int missionCurrentScore;
    public int stampsCollected;
    public int wingsCollected;
    public int boostsUsed;
    public int bumbs;
    public float totalGameTime;
    public bool isChallenger;
    public bool sessionWon;
    public int challengeID;
    public string challengeMessage;
    public string ghostData;
}
