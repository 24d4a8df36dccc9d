/*
 * A leaderboard reply whose entries CreateUserFromHash builds as GigyaScoringUser instances.
 */
using System.Collections.Generic;

public delegate void GigyaScoreCallback(bool succesfull, string statusCode, List<GigyaScoringUser> users);
