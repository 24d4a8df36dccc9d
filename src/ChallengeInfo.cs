/*
 * Builds one received challenge from a backend JSON token by copying six fields, each read by its
 * key.
 */
using Newtonsoft.Json.Linq;

/// <summary>
/// One received challenge as the backend lists it.
/// </summary>
public class ChallengeInfo
{
    public int challengeId;
    public string challengeMessage;
    public int cityId;
    public int missionId;
    public int ghostId;
    public int score;

    public ChallengeInfo(JToken challenge)
    {
        // The key id fills challengeId; every other key is the field's name in snake case.
        challengeId = challenge.Value<int>("id");
        challengeMessage = challenge.Value<string>("challenge_message");
        cityId = challenge.Value<int>("city_id");
        missionId = challenge.Value<int>("mission_id");
        ghostId = challenge.Value<int>("ghost_id");
        score = challenge.Value<int>("score");
    }
}
