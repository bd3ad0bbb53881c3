// Stands in for the back-end services' databases: accounts, sessions, kits, health data, food logs,
// lessons, Validic users, Checkfront bookings and pushes, all in memory, seeded from the files in data/.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ServerStandIn;

public class FoodLog
{
    public int Id;
    public string Title;
    public long CreateDate;          // unix seconds
    public int Calories;
    public string Rate;              // null until a coach rates it
    public bool HasUpdated;          // a coach changed it and the user has not read it yet
    public bool IsClosed;
    public List<string> Tags = new();
    public List<(string ServiceAccount, string Nickname, string Comment)> Comments = new();
    public byte[] Picture;
    public string PictureType = "image/png";
}

public class LessonState
{
    public long UnlockDate, StartTime, CompleteTime;
    public bool Completed;
    public int Page;
}

public class Account
{
    public string Name;              // the sign-in account (an e-mail), lower case
    public string Password;          // as first sent (plain or md5); see Store.PasswordMatches
    public string TempPassword;      // set by "forgot password"
    public string ServiceAccount;
    public string FirstName = "", LastName = "", NickName = "", Email = "", Phone = "";
    public string Gender = "";       // "m" or "f"
    public string Birthday = "";     // yyyy-MM-dd
    public double Height, Weight, Waist, Exercise = -1;
    public int Ethnicity = -1;
    public string Kit = "";
    public List<(string State, long Time)> KitStatus = new();
    public string SelectedCoach = "";
    public int ParticipateLeaderboard = 1;
    public JsonObject GoalData;      // null until set
    public JsonObject ExtraData;
    public byte[] ProfileImage;
    public string ProfileImageType = "image/png";
    public int ProfileImageVersion;
    public List<string> DeviceTokens = new();
    public Dictionary<string, string> RegistrationFields = new();
    public long CreatedAt;
    public SortedDictionary<string, int> Steps = new(StringComparer.Ordinal);       // yyyy-MM-dd -> steps
    public SortedDictionary<long, double> Weights = new();                           // unix seconds -> kg
    public List<FoodLog> FoodLogs = new();
    public SortedDictionary<long, double> HScores = new();                           // unix seconds -> score
    public Dictionary<int, LessonState> Lessons = new();
}

public class Booking
{
    public int Id;
    public string Code;
    public int ItemId;
    public long Start, End;
    public string StatusId = "PEND", StatusName = "Pending";
    public string Email, Name, Phone, Language, Coach, Note;
    public List<string> Notes = new();   // staff notes on the booking
}

public class Store
{
    public readonly object Lock = new();
    public readonly string DataDir;
    public JsonObject Config;
    public JsonArray AssetBundles;
    public JsonArray Coaches;
    public JsonArray CheckfrontItems;
    public JsonArray ValidicApps;
    public byte[] FoodPicture, AvatarPicture;
    public readonly Dictionary<string, string> Kits = new(StringComparer.OrdinalIgnoreCase);    // code -> account using it ("" when free)
    public readonly Dictionary<string, Account> Accounts = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> Sessions = new(StringComparer.Ordinal);          // tokenId -> serviceAccount
    public readonly List<JsonObject> Outbox = new();            // e-mails the services "sent"
    public readonly List<JsonObject> Pushes = new();            // Pushy pushes
    public readonly List<Booking> Bookings = new();
    public readonly Dictionary<string, string> BookingSessions = new();   // session id -> slip
    public readonly Dictionary<string, (string Id, string Uid, string Token, HashSet<string> Synced, long Created)> ValidicUsers = new();
    public readonly byte[] JwtKey = RandomNumberGenerator.GetBytes(32);
    /// <summary>
    /// Ids restart at these values on every run, because all data lives in memory and is seeded
    /// again from data/ at start.
    /// </summary>
    int nextFoodLogId = 1000, nextServiceAccount = 200001, nextBooking = 1;
    public const int LessonCount = 16;

    public string ProductCode => (string)Config["productCode"];
    public string ValidicOrg => (string)Config["thirdPartyConfig"]["validic"]["organizationId"];
    public string ValidicOrgToken => (string)Config["thirdPartyConfig"]["validic"]["organizationAccessToken"];

    public Store(string dataDir)
    {
        DataDir = dataDir;
        Config = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "appConfiguration.json"))).AsObject();
        AssetBundles = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "assetBundles.json"))).AsArray();
        Coaches = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "coaches.json"))).AsArray();
        CheckfrontItems = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "checkfrontItems.json"))).AsArray();
        ValidicApps = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "validicApps.json"))).AsArray();
        FoodPicture = File.ReadAllBytes(Path.Combine(dataDir, "food.png"));
        AvatarPicture = File.ReadAllBytes(Path.Combine(dataDir, "avatar.png"));
        foreach (var line in File.ReadAllLines(Path.Combine(dataDir, "kits.txt")))
        {
            var code = NormalizeKit(line);
            if (code.Length > 0 && !line.TrimStart().StartsWith("//")) Kits[code] = "";
        }
        foreach (var node in JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "accounts.json"))).AsArray())
            Seed(node.AsObject());
    }

    // ---------- helpers ----------

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    public static long Unix(DateTime local) => new DateTimeOffset(local).ToUnixTimeSeconds();
    public static DateTime Local(long unix) => DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime;
    public static string Day(DateTime d) => d.ToString("yyyy-MM-dd");
    public static string NormalizeKit(string s) => new string((s ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

    public static string Md5(string s) =>
        Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s ?? ""))).ToLowerInvariant();

    /// <summary>The app may send a password as typed or as its md5 (see RegisterParam.pwd); either form matches.</summary>
    public static bool PasswordMatches(string stored, string given)
    {
        if (string.IsNullOrEmpty(stored) || string.IsNullOrEmpty(given)) return false;
        return stored == given || Md5(given) == stored.ToLowerInvariant() || Md5(stored) == given.ToLowerInvariant();
    }

    /// <summary>A hash that is the same in every run (string.GetHashCode is not).</summary>
    public static int StableHash(string text)
    {
        uint h = 2166136261;
        foreach (char c in text ?? "") h = (h ^ c) * 16777619;
        return (int)(h & 0x7fffffff);
    }

    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    public Account ByServiceAccount(string sa)
    {
        if (string.IsNullOrEmpty(sa)) return null;
        return Accounts.Values.FirstOrDefault(a => a.ServiceAccount == sa);
    }

    public string NewServiceAccount() => "SA" + (nextServiceAccount++);
    public int NewFoodLogId() => nextFoodLogId++;
    public int NewBookingId() => nextBooking++;

    public string IssueSession(Account a)
    {
        var token = NewToken();
        Sessions[token] = a.ServiceAccount;
        return token;
    }

    public JsonObject CoachById(string coachId) =>
        Coaches.Select(c => c.AsObject()).FirstOrDefault(c => string.Equals((string)c["coachId"], coachId, StringComparison.OrdinalIgnoreCase));

    public JsonObject CoachByServiceAccount(string sa) =>
        Coaches.Select(c => c.AsObject()).FirstOrDefault(c => (string)c["serviceAccount"] == sa);

    // ---------- health points ----------

    /// <summary>Daily H points: one per 10 steps, plus 100 per logged meal (three at most).</summary>
    public static int PointsOn(Account a, string day)
    {
        a.Steps.TryGetValue(day, out int steps);
        int meals = a.FoodLogs.Count(f => Day(Local(f.CreateDate)) == day);
        return steps / 10 + Math.Min(meals, 3) * 100;
    }

    public static int PointsSince(Account a, int days)
    {
        int total = 0;
        for (int i = 0; i < days; i++) total += PointsOn(a, Day(DateTime.Today.AddDays(-i)));
        return total;
    }

    // ---------- lessons ----------

    public void EnsureLessons(Account a)
    {
        if (a.Lessons.Count > 0) return;
        var start = Local(a.CreatedAt).Date;
        for (int i = 1; i <= LessonCount; i++)
            a.Lessons[i] = new LessonState { UnlockDate = Unix(start.AddDays(7 * (i - 1))) };
    }

    // ---------- seed ----------

    void Seed(JsonObject o)
    {
        var a = new Account
        {
            Name = ((string)o["account"]).ToLowerInvariant(),
            Password = (string)o["password"],
            ServiceAccount = (string)o["serviceAccount"] ?? NewServiceAccount(),
            FirstName = (string)o["firstName"] ?? "",
            LastName = (string)o["lastName"] ?? "",
            NickName = (string)o["nickName"] ?? "",
            Email = (string)o["email"] ?? (string)o["account"],
            Phone = (string)o["phone"] ?? "",
            Gender = (string)o["gender"] ?? "",
            Birthday = (string)o["birthday"] ?? "",
            Height = (double?)o["height"] ?? 0,
            Weight = (double?)o["weight"] ?? 0,
            Waist = (double?)o["waistCircumference"] ?? 0,
            Exercise = (double?)o["exercise"] ?? -1,
            Ethnicity = (int?)o["ethnicity"] ?? -1,
            Kit = NormalizeKit((string)o["kit"]),
            SelectedCoach = (string)o["selectedCoach"] ?? "",
            ParticipateLeaderboard = (int?)o["participateLeaderboard"] ?? 1,
            GoalData = o["goalData"]?.DeepClone().AsObject(),
            ExtraData = o["extraData"]?.DeepClone().AsObject(),
        };
        int historyDays = (int?)o["historyDays"] ?? 0;
        var created = DateTime.Today.AddDays(-Math.Max(historyDays, 1));
        a.CreatedAt = Unix(created);
        if (a.Kit.Length > 0) Kits[a.Kit] = a.Name;

        var states = o["kitStatus"]?.AsArray().Select(s => (string)s).ToList() ?? new List<string> { "Registered" };
        for (int i = 0; i < states.Count; i++) a.KitStatus.Add((states[i], Unix(created.AddHours(10 + 24 * i))));

        // A steady history: steps and weight for each past day, the H score a few times.
        var rnd = new Random(StableHash(a.ServiceAccount));
        for (int d = historyDays; d >= 1; d--)
        {
            var day = DateTime.Today.AddDays(-d);
            a.Steps[Day(day)] = 4000 + rnd.Next(7000);
            if (a.Weight > 0 && d % 2 == 0)
                a.Weights[Unix(day.AddHours(8))] = Math.Round(a.Weight + (d * 0.1) + rnd.NextDouble() * 0.3, 1);
        }
        if (a.Weight > 0) a.Weights[Unix(DateTime.Today.AddDays(-1).AddHours(8))] = a.Weight;
        if (o["hScore"] != null)
        {
            double score = (double)o["hScore"];
            a.HScores[Unix(created.AddHours(12))] = score - 6;
            a.HScores[Unix(DateTime.Today.AddDays(-1).AddHours(12))] = score;
        }

        foreach (var f in o["foodLogs"]?.AsArray() ?? new JsonArray())
        {
            var log = new FoodLog
            {
                Id = NewFoodLogId(),
                Title = (string)f["title"],
                CreateDate = Unix(DateTime.Today.AddDays(-(int)f["daysAgo"]).AddHours(12).AddMinutes(30)),
                Calories = (int?)f["calories"] ?? 0,
                Rate = (string)f["rate"],
                IsClosed = (bool?)f["closed"] ?? false,
                Picture = FoodPicture,
            };
            foreach (var t in f["tags"]?.AsArray() ?? new JsonArray()) log.Tags.Add((string)t);
            foreach (var c in f["comments"]?.AsArray() ?? new JsonArray())
            {
                var coach = CoachById((string)c["coach"]);
                log.Comments.Add(((string)coach?["serviceAccount"] ?? "COACH001", (string)coach?["name"] ?? "Coach", (string)c["comment"]));
            }
            log.HasUpdated = log.Rate != null;
            a.FoodLogs.Add(log);
        }

        EnsureLessons(a);
        if (historyDays >= 7)
        {
            a.Lessons[1].Completed = true;
            a.Lessons[1].StartTime = a.CreatedAt + 3600;
            a.Lessons[1].CompleteTime = a.CreatedAt + 7200;
        }
        Accounts[a.Name] = a;
    }
}
