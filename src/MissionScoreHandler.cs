/// <summary>
/// Keeps the player's mission score in the session and on the HUD, and formats mission scores.
/// </summary>
public class MissionScoreHandler
{
    private GameSessionDataController sessionController;

    public MissionScoreHandler(GameSessionDataController sessionController)
    {
        this.sessionController = sessionController;
    }

    /// <summary>
    /// Survival scores are metres flown; the other missions count.
    /// </summary>
    public static string FormatScore(MissionType missionType, int score)
    {
        if (missionType == MissionType.survival)
        {
            return score + "m";
        }
        return score.ToString();
    }

    /// <summary>
    /// With isAbsolute the score replaces the current one, else it is added to it.
    /// </summary>
    public void SetMissionScore(int score, bool isAbsolute)
    {
        GameSessionData session = sessionController.playerGameSession;
        session.missionCurrentScore = isAbsolute ? score : session.missionCurrentScore + score;

        JetsGameState gameState = GameplayAccesPoint.Instance.jetsGameState;
        if (gameState != null && gameState.guiState != null && gameState.guiState.hud != null && gameState.guiState.hud.missionRelatedUIHandler != null)
        {
            gameState.guiState.hud.missionRelatedUIHandler.SetMissionScore(FormatScore(session.missionType, session.missionCurrentScore));
        }
    }

    /// <summary>
    /// The player's score, or the opponent's by default.
    /// </summary>
    public string GetFormattedScore(MissionType missionType, bool isPlayer = false)
    {
        GameSessionData session = isPlayer ? sessionController.playerGameSession : sessionController.opponentGameSession;
        return FormatScore(missionType, session != null ? session.missionCurrentScore : 0);
    }
}
