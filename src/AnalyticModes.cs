/// <summary>
/// Analytics mode: single player, challenger, or accepting a challenge, Singleplayer by default.
/// </summary>
public enum AnalyticModes
{
    Singleplayer,
    Challenger,
    AcceptingChallenge
}
