// Stand-in for the Java class nl.jaltevex.binding.GigyaBinding, the studio's plug-in around the Gigya sign-in service (no real sign-in, no keys).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Each _gigya* call is answered on a later frame by UnitySendMessage to the GameObject GigyaCommunicator, with the texts its
// handlers parse. Login with a provider signs in the player's --user (else a user named after the provider); the users, the
// session kept for auto-login, high scores and stored files live in gigya.json in the data folder, so later runs see them.
internal static class GigyaBinding
{
    const string Receiver = "GigyaCommunicator";
    const string NotLoggedIn = "1,User not logged in,User must login before this opperation";
    const string Canceled = "200001,Operation canceled,The login was canceled";
    const string NotFound = "404000,Not found,No data stored under this name";

    class Account
    {
        public string UID, SiteUID, Provider;
        public bool OptIn;
        public Dictionary<string, int> Actions = new Dictionary<string, int>();
        public Dictionary<string, string> Files = new Dictionary<string, string>();
    }

    class State
    {
        public string Session;
        public Dictionary<string, Account> Users = new Dictionary<string, Account>();
    }

    static string file;
    static State state;
    static string signedIn;
    static bool cancelNextLogin;

    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        file = Path.Combine(EngineHost.Options.DataPath, "gigya.json");
        state = File.Exists(file) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(file)) : new State();
        signedIn = null;
        cancelNextLogin = false;
        EngineHost.RegisterJavaClass("nl.jaltevex.binding.GigyaBinding", Call);
    }

    static object Call(string member, object[] args)
    {
        switch (member)
        {
            case "_gigyaInit":
                return null;
            case "_gigyaLogin":
                Login((string)args[0]);
                return null;
            case "_gigyaAutoLogin":
                // The kept session belongs to its user: a run as someone else starts signed out.
                string user = EngineHost.Options.User;
                if (state.Session != null && (user == null || user == state.Session))
                    SignIn(state.Session);
                else
                    Reply("OnLoginFailed", NotLoggedIn);
                return null;
        }
        if (signedIn == null)
        {
            if (member != "_gigyaSetUid")
                Reply(FailureOf(member), NotLoggedIn);
            return null;
        }
        Account account = state.Users[signedIn];
        switch (member)
        {
            case "_gigyaLogout":
                signedIn = null;
                state.Session = null;
                Reply("OnLogoutSuccess", "");
                break;
            case "_gigyaGetFriends":
                // Every other local user comes back as a friend, where Gigya returns the player's
                // friends from the social networks.
                JArray friends = new JArray();
                foreach (KeyValuePair<string, Account> other in state.Users)
                    if (other.Key != signedIn)
                        friends.Add(Describe(other.Key, other.Value, false));
                Reply("OnGetFriendsSuccess", new JObject(new JProperty("friends", friends)).ToString(Formatting.None));
                break;
            case "_gigyaGetHighscores":
                Reply("OnGetHighScoresSuccess", HighScores(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), (string)args[2] == "true"));
                break;
            case "_gigyaSaveGame":
                account.Files[args[0] + "/" + args[1] + "/" + args[2]] = (string)args[3];
                Reply("OnSaveSuccess", "");
                break;
            case "_gigyaLoadGame":
                string data;
                if (account.Files.TryGetValue(args[0] + "/" + args[1] + "/" + args[2], out data))
                    Reply("OnLoadSuccess", data);
                else
                    Reply("OnLoadFailed", NotFound);
                break;
            case "_gigyaSetOptIn":
                account.OptIn = (string)args[0] == "true";
                Reply("OnSetOptInSuccess", "");
                break;
            case "_gigyaSetUid":
                account.SiteUID = (string)args[0];
                break;
            case "_gigyaNotifyAction":
                int count;
                account.Actions.TryGetValue((string)args[0], out count);
                account.Actions[(string)args[0]] = count + 1;
                Reply("OnNotifyActionSuccess", "");
                break;
            case "_gigyaWallPost":
                Reply("OnWallPostSuccess", "");
                break;
            case "_facebookGameRequest":
            case "_facebookGameInvite":
                Reply("OnFacebookRequestSuccess", "");
                break;
            default:
                throw new Exception("java.lang.NoSuchMethodError: " + member);
        }
        Save();
        return null;
    }

    // Test-only: the person cancels the next login dialog. Nothing in the game or the player calls it.
    internal static void TestOnlyCancelNextLogin()
    {
        cancelNextLogin = true;
    }

    // The first provider named is the one picked (none named: any, so Facebook).
    static void Login(string providers)
    {
        if (cancelNextLogin)
        {
            cancelNextLogin = false;
            Reply("OnLoginFailed", Canceled);
            return;
        }
        string provider = (providers ?? "").Split(',')[0].Trim().ToLowerInvariant();
        if (provider.Length == 0)
            provider = "facebook";
        string user = string.IsNullOrEmpty(EngineHost.Options.User) ? provider : EngineHost.Options.User;
        Account account;
        if (!state.Users.TryGetValue(user, out account))
            state.Users[user] = account = new Account { UID = "_guid_" + Guid.NewGuid().ToString("N") };
        account.Provider = provider;
        SignIn(user);
    }

    static void SignIn(string user)
    {
        signedIn = state.Session = user;
        Save();
        JObject data = Describe(user, state.Users[user], true);
        data["loginProvider"] = state.Users[user].Provider;
        data["friendsCount"] = state.Users.Count - 1;
        data["signatureTimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
        // The signature is left empty, unlike Gigya, which signs the UID and timestamp of each
        // login response with the site's secret key so that a server can check them.
        data["UIDSignature"] = "";
        Reply("OnLoginSuccess", data.ToString(Formatting.None));
    }

    // A user as Gigya describes one; the other local users all play this game, so they count as its users.
    static JObject Describe(string user, Account account, bool self)
    {
        return new JObject(
            new JProperty("UID", account.SiteUID ?? account.UID),
            new JProperty("isSiteUID", !self || account.SiteUID != null),
            new JProperty("nickname", user),
            new JProperty("firstName", user),
            new JProperty("photoURL", "http://pictures.signin.example/" + Uri.EscapeDataString(user) + ".png"),
            new JProperty("identities", new JArray(new JObject(new JProperty("provider", account.Provider), new JProperty("providerUID", user)))));
    }

    // Scores are the actions notified; the best friends and, when asked, the player, ranked by score.
    static string HighScores(int entries, int friendCount, bool includeSelf)
    {
        var board = new List<KeyValuePair<string, int>>();
        foreach (KeyValuePair<string, Account> user in state.Users)
            if (user.Key != signedIn)
                board.Add(new KeyValuePair<string, int>(user.Key, Score(user.Value)));
        board.Sort((a, b) => b.Value.CompareTo(a.Value));
        if (board.Count > friendCount)
            board.RemoveRange(friendCount, board.Count - friendCount);
        if (includeSelf)
            board.Add(new KeyValuePair<string, int>(signedIn, Score(state.Users[signedIn])));
        board.Sort((a, b) => b.Value.CompareTo(a.Value));
        JArray users = new JArray(), friends = new JArray();
        for (int i = 0; i < board.Count && i < entries; i++)
        {
            Account account = state.Users[board[i].Key];
            JObject entry = Describe(board[i].Key, account, board[i].Key == signedIn);
            entry["isSelf"] = board[i].Key == signedIn;
            entry["rank"] = i + 1;
            entry["score"] = board[i].Value;
            JArray achievements = new JArray();
            foreach (KeyValuePair<string, int> action in account.Actions)
                achievements.Add(new JObject(new JProperty("actionID", action.Key), new JProperty("count", action.Value)));
            entry["achievements"] = achievements;
            users.Add(entry);
            if (board[i].Key != signedIn)
                friends.Add(entry["UID"]);
        }
        return new JObject(new JProperty("users", users), new JProperty("friends", friends)).ToString(Formatting.None);
    }

    static int Score(Account account)
    {
        int score = 0;
        foreach (int count in account.Actions.Values)
            score += count;
        return score;
    }

    static string FailureOf(string member)
    {
        switch (member)
        {
            case "_gigyaLogout": return "OnLogoutFailed";
            case "_gigyaGetFriends": return "OnGetFriendsFailed";
            case "_gigyaGetHighscores": return "OnGetHighScoresFailed";
            case "_gigyaSaveGame": return "OnSaveFailed";
            case "_gigyaLoadGame": return "OnLoadFailed";
            case "_gigyaSetOptIn": return "OnSetOptInFailed";
            case "_gigyaNotifyAction": return "OnNotifyActionFailed";
            case "_gigyaWallPost": return "OnWallPostFailed";
            case "_facebookGameRequest":
            case "_facebookGameInvite": return "OnFacebookRequestFailed";
        }
        throw new Exception("java.lang.NoSuchMethodError: " + member);
    }

    static void Save()
    {
        File.WriteAllText(file, JsonConvert.SerializeObject(state, Formatting.Indented));
    }

    static void Reply(string method, string text)
    {
        EngineHost.UnitySendMessage(Receiver, method, text);
    }
}
