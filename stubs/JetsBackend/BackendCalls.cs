// Stand-in for the game server's logic: answers each call of BackendManager from what it was sent before (users, inventory, experience, sessions,
// challenges, ghosts, messages, travels, gameplay settings) and the catalog it ships (offers, missions, levels, travel rewards).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace JetsBackend
{
    public class BackendCalls
    {
        const string Success = "Success";
        const string Error = "Error";

        readonly string dataFile;
        readonly JObject catalog;
        readonly BackendData data;

        public BackendCalls(string dataFile, string catalogFile, Func<string> defaultSettingsXml)
        {
            this.dataFile = dataFile;
            catalog = JObject.Parse(File.ReadAllText(catalogFile));
            data = BackendData.Load(dataFile);
            if (data.SettingsXml == null && defaultSettingsXml != null)
            {
                data.SettingsXml = defaultSettingsXml();
                data.SettingsVersion = 1;
                data.Save(dataFile);
            }
        }

        /// <summary>
        /// The reply envelope, or null for an unknown call. A client older than the catalog's min_app_version, or any client while
        /// the data file says Maintenance, gets no answer but its versions_state.
        /// </summary>
        public JObject Handle(string call, JObject request)
        {
            lock (data)
            {
                string versionsState = "Valid";
                Version appVersion;
                if (data.Maintenance)
                    versionsState = "Maintenance";
                else if (!Version.TryParse((string)request["app_version"], out appVersion) || appVersion < Version.Parse((string)catalog["min_app_version"]))
                    versionsState = "Outdated";

                JObject reply = new JObject();
                reply["versions_state"] = versionsState;
                if (versionsState != "Valid")
                {
                    reply["response_type"] = Error;
                    return reply;
                }

                UserRecord user = data.Users.Find(u => u.Hash == (string)request["user_hash"]);
                JToken answer;
                if (call == "GetGlobalGameplaySettings")
                    answer = GetGlobalGameplaySettings();
                else if (call == "LoginUser")
                    answer = LoginUser((string)request["gigya_id"], (string)request["device_id"]);
                else if (!IsUserCall(call))
                    return null;
                else if (user == null)
                    answer = Fail("unknown user");
                else
                    answer = UserCall(call, user, request);

                reply["response_type"] = answer is JObject && answer["error"] != null ? Error : (call == "GetGlobalGameplaySettings" ? "Data" : Success);
                reply["response_data"] = answer;
                data.Save(dataFile);
                return reply;
            }
        }

        static bool IsUserCall(string call)
        {
            return Array.IndexOf(new string[] { "GetUserData", "ClearProgression", "BuyOffer", "GrantDiamonds", "AddFlightToBackend", "CheckTravels",
                "ChangeTravelState", "ClaimCheckinReward", "GetAllHighscores", "SaveSession", "RetreiveChallenges", "DeclineChallenge",
                "RetrieveGhostById", "SetChallengeMessage", "CheckMessages", "GetMessages", "SendMessages" }, call) >= 0;
        }

        JToken UserCall(string call, UserRecord user, JObject request)
        {
            switch (call)
            {
                case "GetUserData": return UserData(user);
                case "ClearProgression": return ClearProgression(user);
                case "BuyOffer": return BuyOffer(user, (int)request["offer_id"], (bool)request["with_diamonds"]);
                case "GrantDiamonds": return GrantDiamonds(user, (int)request["amount"], (string)request["receipt"]);
                case "AddFlightToBackend": return AddFlight(user, (string)request["city"], (int)request["hours_from_now"]);
                case "CheckTravels": return CheckTravels(user);
                case "ChangeTravelState": return ChangeTravelState(user, (string)request["hash"], (string)request["state"]);
                case "ClaimCheckinReward": return ClaimCheckinReward(user, (string)request["hash"]);
                case "GetAllHighscores": return GetAllHighscores(user, (int)request["city_id"], (int)request["mission_id"]);
                case "SaveSession": return SaveSession(user, request);
                case "RetreiveChallenges": return RetreiveChallenges(user);
                case "DeclineChallenge": return DeclineChallenge(user, (int)request["challenge_id"]);
                case "RetrieveGhostById": return RetrieveGhostById((int)request["ghost_id"]);
                case "SetChallengeMessage": return SetChallengeMessage(user, (int)request["challenge_id"], (string)request["message"]);
                case "CheckMessages": return CheckMessages(user);
                case "GetMessages": return GetMessages(user);
                default: return SendMessage(user, request);
            }
        }

        static JObject Fail(string message)
        {
            return new JObject { ["error"] = message };
        }

        JToken GetGlobalGameplaySettings()
        {
            if (data.SettingsXml == null)
                return Fail("no gameplay settings");
            return new JObject { ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(data.SettingsXml)), ["data_version"] = data.SettingsVersion };
        }

        // Users

        JToken LoginUser(string signInId, string deviceId)
        {
            if (string.IsNullOrEmpty(signInId) && string.IsNullOrEmpty(deviceId))
                return Fail("no sign-in id or device id");
            UserRecord user = data.Users.Find(u => string.IsNullOrEmpty(signInId) ? string.IsNullOrEmpty(u.SignInId) && u.DeviceId == deviceId : u.SignInId == signInId);
            if (user == null)
            {
                user = new UserRecord { Id = data.NextId++, Hash = Guid.NewGuid().ToString("N"), SignInId = signInId ?? "", DeviceId = deviceId };
                data.Users.Add(user);
            }
            return UserData(user);
        }

        JObject UserData(UserRecord user)
        {
            JObject reply = Inventory(user);
            reply["id"] = user.Id;
            reply["hash"] = user.Hash;
            reply["gigya_id"] = user.SignInId;
            JArray offers = new JArray();
            foreach (JObject offer in catalog["offers"])
            {
                if (offer["mission_id"] == null)
                    offers.Add(offer);
            }
            reply["offers"] = offers;
            return reply;
        }

        JObject Inventory(UserRecord user)
        {
            JArray items = new JArray();
            foreach (KeyValuePair<int, int> item in user.Items)
            {
                JObject known = Find(catalog["items"], item.Key);
                items.Add(new JObject { ["name"] = known != null ? known["name"] : "", ["amount"] = item.Value, ["id"] = item.Key });
            }
            return new JObject { ["stamps"] = user.Stamps, ["diamonds"] = user.Diamonds, ["items"] = items };
        }

        JToken ClearProgression(UserRecord user)
        {
            user.Stamps = 0;
            user.Diamonds = 0;
            user.Items.Clear();
            user.UnlockedMissions.Clear();
            user.Experience.Clear();
            user.Sessions.Clear();
            return UserData(user);
        }

        static JObject Find(JToken list, int id)
        {
            foreach (JObject entry in list)
            {
                if ((int)entry["id"] == id)
                    return entry;
            }
            return null;
        }

        // Purchases

        JToken BuyOffer(UserRecord user, int offerId, bool withDiamonds)
        {
            JObject offer = Find(catalog["offers"], offerId);
            if (offer == null)
                return Fail("unknown offer");
            int price = withDiamonds ? (int)offer["diamondPrice"] : (int)offer["stampsPrice"];
            if (price <= 0)
                return Fail("offer not sold in " + (withDiamonds ? "diamonds" : "stamps"));
            if (offer["mission_id"] != null && IsUnlocked(user, (int)offer["mission_id"]))
                return Fail("mission already unlocked");
            if ((withDiamonds ? user.Diamonds : user.Stamps) < price)
                return Fail("not enough " + (withDiamonds ? "diamonds" : "stamps"));

            if (withDiamonds)
                user.Diamonds -= price;
            else
                user.Stamps -= price;
            GrantOffer(user, offer);
            return Inventory(user);
        }

        void GrantOffer(UserRecord user, JObject offer)
        {
            foreach (JToken itemId in offer["itemsIds"])
            {
                int amount;
                user.Items.TryGetValue((int)itemId, out amount);
                user.Items[(int)itemId] = amount + 1;
            }
            if (offer["mission_id"] != null)
                user.UnlockedMissions.Add((int)offer["mission_id"]);
        }

        /// <summary>
        /// Credits a store receipt once: it must name a product of the catalog whose pack amount, read from the gameplay settings
        /// this server hands out, is the amount asked, and carry an order id not credited before. Anything else is answered
        /// validated = false.
        /// </summary>
        JToken GrantDiamonds(UserRecord user, int amount, string receipt)
        {
            bool validated = false;
            try
            {
                JObject purchase = JObject.Parse(receipt);
                string orderId = (string)purchase["orderId"];
                string settingName = (string)catalog["products"][(string)purchase["productId"]];
                int packAmount = (int)XDocument.Parse(data.SettingsXml).Root.Element("IAP").Element(settingName);
                validated = !string.IsNullOrEmpty(orderId) && packAmount == amount && !data.CreditedReceipts.Contains(orderId);
                if (validated)
                {
                    data.CreditedReceipts.Add(orderId);
                    user.Diamonds += amount;
                }
            }
            catch (Exception)
            {
                validated = false;
            }
            JObject reply = Inventory(user);
            reply["validated"] = validated;
            return reply;
        }

        // Travels

        JToken AddFlight(UserRecord user, string city, int hoursFromNow)
        {
            TravelRecord travel = new TravelRecord { Id = data.NextId++, Hash = Guid.NewGuid().ToString("N"), UserId = user.Id, Title = city,
                DestinationFull = city, DestinationCode = city.Length > 3 ? city.Substring(0, 3).ToUpperInvariant() : city.ToUpperInvariant(),
                Departure = DateTime.UtcNow.AddHours(hoursFromNow) };
            data.Travels.Add(travel);
            return Travel(travel);
        }

        JToken CheckTravels(UserRecord user)
        {
            JArray travels = new JArray();
            foreach (TravelRecord travel in data.Travels)
            {
                if (travel.UserId == user.Id && !travel.CheckinClaimed)
                    travels.Add(Travel(travel));
            }
            return travels;
        }

        JObject Travel(TravelRecord travel)
        {
            JObject info = (JObject)catalog["travel"];
            JObject booking = (JObject)info["booking_reward"];
            JObject checkin = (JObject)info["checkin_reward"];
            DateTime now = DateTime.UtcNow;
            return new JObject
            {
                ["id"] = travel.Id, ["hash"] = travel.Hash, ["user_id"] = travel.UserId, ["status"] = travel.Status, ["title"] = travel.Title,
                ["departure_code"] = info["departure_code"], ["departure_full"] = info["departure_full"],
                ["destination_code"] = travel.DestinationCode, ["destination_full"] = travel.DestinationFull,
                ["travel_date"] = travel.Departure.ToString("yyyy-MM-dd"), ["travel_time"] = travel.Departure.ToString("HH:mm"),
                ["timestamp"] = new DateTimeOffset(travel.Departure).ToUnixTimeSeconds(), ["seconds_from_now"] = (long)(travel.Departure - now).TotalSeconds,
                ["is_today"] = travel.Departure.Date == now.Date,
                ["travel_reward_id"] = booking["reward_id"], ["t_coins"] = booking["coins"], ["t_diamonds"] = booking["diamonds"], ["t_offer_id"] = booking["offer_id"],
                ["beacon_reward_id"] = checkin["reward_id"], ["b_coins"] = checkin["coins"], ["b_diamonds"] = checkin["diamonds"], ["b_offer_id"] = checkin["offer_id"],
                ["zones"] = info["zones"]
            };
        }

        void GrantReward(UserRecord user, JToken reward)
        {
            user.Stamps += (int)reward["coins"];
            user.Diamonds += (int)reward["diamonds"];
            JObject offer = Find(catalog["offers"], (int)reward["offer_id"]);
            if (offer != null)
                GrantOffer(user, offer);
        }

        /// <summary>
        /// A travel goes from "new" to "read" once; that first read grants its booking reward.
        /// </summary>
        JToken ChangeTravelState(UserRecord user, string hash, string state)
        {
            TravelRecord travel = data.Travels.Find(t => t.Hash == hash && t.UserId == user.Id);
            if (travel == null)
                return Fail("unknown travel");
            if (state != "new" && state != "read")
                return Fail("unknown travel state " + state);
            JObject reply = new JObject { ["hash"] = hash, ["status"] = state };
            if (travel.Status == "new" && state == "read")
            {
                GrantReward(user, catalog["travel"]["booking_reward"]);
                reply["claimed_travel"] = new JObject { ["user"] = Inventory(user) };
            }
            travel.Status = state;
            return reply;
        }

        JToken ClaimCheckinReward(UserRecord user, string hash)
        {
            TravelRecord travel = data.Travels.Find(t => t.Hash == hash && t.UserId == user.Id);
            if (travel == null)
                return Fail("unknown travel");
            if (travel.CheckinClaimed)
                return Fail("check-in reward already claimed");
            if (travel.Departure < DateTime.UtcNow)
                return Fail("travel already departed");
            travel.CheckinClaimed = true;
            GrantReward(user, catalog["travel"]["checkin_reward"]);
            return new JObject { ["message"] = "Check-in reward claimed", ["user"] = Inventory(user) };
        }

        // Experience and sessions

        bool IsUnlocked(UserRecord user, int missionId)
        {
            JObject mission = Find(catalog["missions"], missionId);
            return user.UnlockedMissions.Contains(missionId) || (mission != null && (bool)mission["unlocked"]);
        }

        ExperienceRecord Experience(UserRecord user, int cityId, int missionId, bool keep)
        {
            ExperienceRecord experience = user.Experience.Find(e => e.CityId == cityId && e.MissionId == missionId);
            if (experience == null)
            {
                experience = new ExperienceRecord { CityId = cityId, MissionId = missionId };
                if (keep)
                    user.Experience.Add(experience);
            }
            return experience;
        }

        int Level(int xp)
        {
            JArray levels = (JArray)catalog["levels"];
            int level = 0;
            while (level + 1 < levels.Count && xp >= (int)levels[level + 1]["xp"])
                level++;
            return level;
        }

        JObject Scores(ExperienceRecord experience)
        {
            JArray levels = (JArray)catalog["levels"];
            int level = Level(experience.Xp);
            return new JObject { ["highscore"] = experience.Highscore, ["total_score"] = experience.Xp, ["level"] = level,
                ["min_xp"] = levels[level]["xp"], ["max_xp"] = levels[Math.Min(level + 1, levels.Count - 1)]["xp"] };
        }

        /// <summary>
        /// Every mission of the catalog for the city, or only the one asked for when the catalog has it.
        /// </summary>
        JToken GetAllHighscores(UserRecord user, int cityId, int missionId)
        {
            bool oneMission = Find(catalog["missions"], missionId) != null;
            JArray missions = new JArray();
            foreach (JObject mission in catalog["missions"])
            {
                int id = (int)mission["id"];
                if (oneMission && id != missionId)
                    continue;
                JObject offer = Find(catalog["offers"], (int)mission["offer_id"]);
                missions.Add(new JObject
                {
                    ["id"] = id,
                    ["scores"] = Scores(Experience(user, cityId, id, false)),
                    ["mission_data"] = new JObject { ["unlocked"] = IsUnlocked(user, id), ["price_diamonds"] = offer != null ? offer["diamondPrice"] : 0, ["offer_id"] = mission["offer_id"] }
                });
            }
            return missions;
        }

        /// <summary>
        /// Credits the session's stamps and wings, uses up its power-up, adds its score to the mission's experience (each level
        /// gained grants its wings; the first level unlocks the next mission of the catalog), keeps its ghost, and either opens a
        /// challenge (is_challenger, to challenged_gigya_id or to anyone) or settles the challenge it answered (challenge_id).
        /// </summary>
        JToken SaveSession(UserRecord user, JObject request)
        {
            int cityId = (int)request["city_id"];
            int missionId = (int)request["mission_id"];
            int score = (int)request["score"];
            int powerupId = (int)request["powerup_id"];
            SessionRecord session = new SessionRecord { CityId = cityId, MissionId = missionId, Score = score, Stamps = (int)request["stamps"],
                Wings = (int)request["wings"], PowerupId = powerupId, Time = DateTime.UtcNow };
            user.Sessions.Add(session);
            user.Stamps += session.Stamps;
            user.Diamonds += session.Wings;
            int owned;
            if (user.Items.TryGetValue(powerupId, out owned))
            {
                if (owned > 1)
                    user.Items[powerupId] = owned - 1;
                else
                    user.Items.Remove(powerupId);
            }
            if (!string.IsNullOrEmpty((string)request["ghost_data"]))
            {
                session.GhostId = data.NextId++;
                data.Ghosts.Add(new GhostRecord { Id = session.GhostId, UserId = user.Id, Data = (string)request["ghost_data"] });
            }

            ExperienceRecord experience = Experience(user, cityId, missionId, true);
            int oldLevel = Level(experience.Xp);
            experience.Xp += score;
            experience.Highscore = Math.Max(experience.Highscore, score);
            int newLevel = Level(experience.Xp);
            JArray rewards = new JArray();
            for (int level = oldLevel + 1; level <= newLevel; level++)
            {
                int wings = (int)catalog["levels"][level]["wings"];
                user.Diamonds += wings;
                rewards.Add(wings);
            }
            JObject xpData = new JObject { ["played_mission"] = missionId, ["new_data"] = Scores(experience), ["unlocked_reward"] = rewards };
            JArray missions = (JArray)catalog["missions"];
            int next = missions.IndexOf(Find(missions, missionId)) + 1;
            if (oldLevel == 0 && newLevel > 0 && next > 0 && next < missions.Count && !IsUnlocked(user, (int)missions[next]["id"]))
            {
                user.UnlockedMissions.Add((int)missions[next]["id"]);
                xpData["unlocked_mission"] = missions[next]["id"];
            }

            int challengeId = -1;
            if ((bool)request["is_challenger"])
            {
                ChallengeRecord challenge = new ChallengeRecord { Id = data.NextId++, ChallengerId = user.Id, ChallengedSignInId = (string)request["challenged_gigya_id"] ?? "",
                    CityId = cityId, MissionId = missionId, Score = score, GhostId = session.GhostId };
                data.Challenges.Add(challenge);
                challengeId = challenge.Id;
            }
            else
            {
                ChallengeRecord challenge = OpenChallengeFor(user, (int)request["challenge_id"]);
                if (challenge != null)
                {
                    challenge.State = "done";
                    challenge.ResponderId = user.Id;
                    bool challengerWon = challenge.Score >= score;
                    challenge.ResultMessageId = AddMessage(challenge.ChallengerId, user.SignInId, challengerWon ? "ReceiveMessage_ChallengeWon" : "ReceiveMessage_ChallengeLost", "",
                        challengerWon ? "challenge_won" : "challenge_lost", challengerWon ? "challenge_won" : "challenge_lost");
                    challengeId = challenge.Id;
                }
            }

            JObject reply = Inventory(user);
            reply["challenge_id"] = challengeId;
            reply["xp_data"] = xpData;
            return reply;
        }

        // Challenges and ghosts

        ChallengeRecord OpenChallengeFor(UserRecord user, int challengeId)
        {
            return data.Challenges.Find(c => c.Id == challengeId && c.State == "open" && c.ChallengerId != user.Id
                && (c.ChallengedSignInId == "" || c.ChallengedSignInId == user.SignInId));
        }

        JToken RetreiveChallenges(UserRecord user)
        {
            JArray challenges = new JArray();
            foreach (ChallengeRecord challenge in data.Challenges)
            {
                if (OpenChallengeFor(user, challenge.Id) == null)
                    continue;
                UserRecord challenger = data.Users.Find(u => u.Id == challenge.ChallengerId);
                challenges.Add(new JObject { ["id"] = challenge.Id, ["gigya_id"] = challenger.SignInId, ["challenge_message"] = challenge.Message,
                    ["city_id"] = challenge.CityId, ["mission_id"] = challenge.MissionId, ["ghost_id"] = challenge.GhostId, ["score"] = challenge.Score });
            }
            return challenges;
        }

        JToken DeclineChallenge(UserRecord user, int challengeId)
        {
            ChallengeRecord challenge = OpenChallengeFor(user, challengeId);
            if (challenge == null)
                return Fail("no open challenge " + challengeId);
            challenge.State = "declined";
            return new JObject();
        }

        JToken RetrieveGhostById(int ghostId)
        {
            GhostRecord ghost = data.Ghosts.Find(g => g.Id == ghostId);
            if (ghost == null)
                return Fail("unknown ghost " + ghostId);
            return new JObject { ["filedata"] = ghost.Data };
        }

        /// <summary>
        /// The challenger's message goes with the open challenge; the answering player's message becomes the text of the result
        /// message the challenger receives.
        /// </summary>
        JToken SetChallengeMessage(UserRecord user, int challengeId, string message)
        {
            ChallengeRecord challenge = data.Challenges.Find(c => c.Id == challengeId);
            if (challenge != null && challenge.ChallengerId == user.Id && challenge.State == "open")
            {
                challenge.Message = message;
                return new JObject();
            }
            MessageRecord result = challenge != null && challenge.ResponderId == user.Id ? data.Messages.Find(m => m.Id == challenge.ResultMessageId) : null;
            if (result == null)
                return Fail("no challenge " + challengeId + " of this user");
            result.Text = message;
            result.ModifiedAt = DateTime.UtcNow;
            return new JObject();
        }

        // Messages

        int AddMessage(int receiverId, string senderSignInId, string title, string text, string actionTag, string iconTag)
        {
            MessageRecord message = new MessageRecord { Id = data.NextId++, ReceiverId = receiverId, SenderSignInId = senderSignInId, Title = title, Text = text,
                ActionTag = actionTag, IconTag = iconTag, CreatedAt = DateTime.UtcNow, ModifiedAt = DateTime.UtcNow };
            data.Messages.Add(message);
            return message.Id;
        }

        JToken SendMessage(UserRecord user, JObject request)
        {
            int receiverId;
            if (!int.TryParse((string)request["receiver_id"], out receiverId) || data.Users.Find(u => u.Id == receiverId) == null)
                return Fail("unknown receiver");
            string actionTag = (string)request["action_tag"];
            string iconTag = (string)request["icon_tag"];
            return new JObject { ["id"] = AddMessage(receiverId, user.SignInId, (string)request["title"], (string)request["message"], actionTag,
                string.IsNullOrEmpty(iconTag) ? actionTag : iconTag) };
        }

        JToken CheckMessages(UserRecord user)
        {
            int count = data.Messages.FindAll(m => m.ReceiverId == user.Id && m.Status == "unread").Count;
            return new JArray(new JObject { ["message_count"] = count });
        }

        /// <summary>
        /// The user's messages, newest first, with the status each had before this call; unread ones are read from now on.
        /// </summary>
        JToken GetMessages(UserRecord user)
        {
            JArray messages = new JArray();
            for (int i = data.Messages.Count - 1; i >= 0; i--)
            {
                MessageRecord message = data.Messages[i];
                if (message.ReceiverId != user.Id)
                    continue;
                messages.Add(new JObject
                {
                    ["id"] = message.Id.ToString(), ["title"] = message.Title, ["message"] = message.Text, ["receiver_id"] = message.ReceiverId.ToString(),
                    ["sender_gigya_id"] = message.SenderSignInId, ["icon_tag"] = message.IconTag, ["action_tag"] = message.ActionTag, ["status"] = message.Status,
                    ["created_at"] = message.CreatedAt.ToString("yyyy-MM-dd HH:mm:ss"), ["modified_at"] = message.ModifiedAt.ToString("yyyy-MM-dd HH:mm:ss")
                });
                if (message.Status == "unread")
                {
                    message.Status = "read";
                    message.ModifiedAt = DateTime.UtcNow;
                }
            }
            return messages;
        }
    }
}
