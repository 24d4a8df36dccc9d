using UnityEngine;

/// <summary>
/// The session of the game being played, for the player and for the challenge's opponent, as the
/// menu choices set it up, with the player's lives and the mission and stamps score handlers.
/// </summary>
public class GameSessionDataController : BaseController, IGameTimeListener
{
    public GameSessionData playerGameSession;
    public GameSessionData opponentGameSession;
    public string userGigyaID;
    public string opponentGigyaID;

    public PlayerLivesHandler playerLivesHandler;
    public MissionScoreHandler missionScoreHandler;
    public StampsScoreDataHandler stampsScoreDataHandler;

    /// <summary>
    /// The sessions are set up at once, since the power-up handler and the HUD read them while the
    /// scene initializes.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        GameplayAccesPoint.Instance.gameSessionDataController = this;

        playerLivesHandler = new PlayerLivesHandler();
        missionScoreHandler = new MissionScoreHandler(this);
        stampsScoreDataHandler = new StampsScoreDataHandler();
        playerGameSession = new GameSessionData();
        opponentGameSession = new GameSessionData();

        UserDataManager userDataManager = FindObjectOfType<UserDataManager>();
        if (userDataManager == null)
        {
            Jets.LogWarning("GameSessionDataController: no UserDataManager, the session has no menu choices");
            return;
        }

        if (userDataManager.currentUser != null)
        {
            userGigyaID = userDataManager.currentUser.gigyaId;
        }

        UserMenuChoices choices = userDataManager.menuChoices;
        if (choices != null)
        {
            playerGameSession.missionType = choices.missionType;
            playerGameSession.powerupType = choices.powerupType;
            playerGameSession.isChallenger = choices.isChallenger;
            opponentGigyaID = choices.opponentGigyaID;
            if (choices.opponentGameSession != null)
            {
                opponentGameSession = choices.opponentGameSession;
                playerGameSession.challengeID = opponentGameSession.challengeID;
            }
        }
    }

    /// <summary>
    /// Without an opponent's id the game is played alone.
    /// </summary>
    public bool CheckSinglePlayer()
    {
        return string.IsNullOrEmpty(opponentGigyaID);
    }

    public void NotifyPlayerDied()
    {
        playerLivesHandler.DecreaseLives();
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime)
    {
        playerGameSession.totalGameTime = speedIndipendantGameTime;
    }
}
