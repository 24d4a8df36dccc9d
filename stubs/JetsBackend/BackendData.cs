// Stand-in for the game server's database: everything the server was sent, kept in memory and in one JSON file of its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace JetsBackend
{
    public class BackendData
    {
        public int NextId = 1;
        public bool Maintenance;
        public string SettingsXml;
        public int SettingsVersion;
        public List<UserRecord> Users = new List<UserRecord>();
        public List<ChallengeRecord> Challenges = new List<ChallengeRecord>();
        public List<GhostRecord> Ghosts = new List<GhostRecord>();
        public List<MessageRecord> Messages = new List<MessageRecord>();
        public List<TravelRecord> Travels = new List<TravelRecord>();
        public List<string> CreditedReceipts = new List<string>();

        public static BackendData Load(string file)
        {
            if (!File.Exists(file))
                return new BackendData();
            return JsonConvert.DeserializeObject<BackendData>(File.ReadAllText(file));
        }

        public void Save(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(this, Formatting.Indented));
            File.Move(file + ".tmp", file, true);
        }
    }

    public class UserRecord
    {
        public int Id;
        public string Hash;
        public string SignInId;
        public string DeviceId;
        public int Stamps;
        public int Diamonds;
        public Dictionary<int, int> Items = new Dictionary<int, int>();
        public List<int> UnlockedMissions = new List<int>();
        public List<ExperienceRecord> Experience = new List<ExperienceRecord>();
        public List<SessionRecord> Sessions = new List<SessionRecord>();
    }

    public class ExperienceRecord
    {
        public int CityId;
        public int MissionId;
        public int Xp;
        public int Highscore;
    }

    public class SessionRecord
    {
        public int CityId;
        public int MissionId;
        public int Score;
        public int Stamps;
        public int Wings;
        public int PowerupId;
        public int GhostId;
        public DateTime Time;
    }

    public class ChallengeRecord
    {
        public int Id;
        public int ChallengerId;
        public int ResponderId;
        public string ChallengedSignInId;
        public int CityId;
        public int MissionId;
        public int Score;
        public int GhostId;
        public string Message = "";
        public string State = "open";
        public int ResultMessageId;
    }

    public class GhostRecord
    {
        public int Id;
        public int UserId;
        public string Data;
    }

    public class MessageRecord
    {
        public int Id;
        public int ReceiverId;
        public string SenderSignInId;
        public string Title;
        public string Text;
        public string IconTag;
        public string ActionTag;
        public string Status = "unread";
        public DateTime CreatedAt;
        public DateTime ModifiedAt;
    }

    public class TravelRecord
    {
        public int Id;
        public string Hash;
        public int UserId;
        public string Status = "new";
        public bool CheckinClaimed;
        public string Title;
        public string DestinationCode;
        public string DestinationFull;
        public DateTime Departure;
    }
}
