// Stands in for the app maker's own services: Register (accounts, sign-in, kits, reports, H score),
// Alvedex (session, profile, coach, food logs, leaderboard names), Skytree (app configuration,
// localization, health data) and Renvivel (lessons, H points ranking).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServerStandIn;

public class MakerApi
{
    readonly Store s;
    public MakerApi(Store store) { s = store; }

    static readonly string[] KitStates = { "Registered", "SampleInLab", "SampleInTransit", "ReportComplete" };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public void Register(Router r)
    {
        // Skytree
        r.Add("Skytree", "POST", "appConfiguration", AppConfiguration);
        r.Add("Skytree", "GET", "appConfiguration", AppConfiguration);
        r.Add("Skytree", "GET", "localizationContent", LocalizationContent);
        r.Add("Skytree", "GET", "userHealthData", UserHealthData);
        r.Add("Skytree", "POST", "submitHealthData", SubmitHealthData);
        r.Add("Skytree", "POST", "submitDebugData", q => Out.Ok());
        r.Add("Skytree", "GET", "assetBundles", q => Out.Ok(new JsonObject { ["assetBundles"] = s.AssetBundles.DeepClone() }));
        r.Add("Skytree", "POST", "assetBundles", q => Out.Ok(new JsonObject { ["assetBundles"] = s.AssetBundles.DeepClone() }));

        // Register
        r.Add("Register", "GET", "Account", AccountAvailable);
        r.Add("Register", "POST", "Account", CreateAccount);
        r.Add("Register", "POST", "Login", Login);
        r.Add("Register", "PUT", "Login", ChangePassword);
        r.Add("Register", "DELETE", "Login", ForgotPassword);
        r.Add("Register", "GET", "CollectionKit", CollectionKit);
        r.Add("Register", "GET", "LabReportStatus", LabReportStatus);
        r.Add("Register", "GET", "Report", Report);
        r.Add("Register", "GET", "HScore", GetHScore);
        r.Add("Register", "POST", "HScore", PostHScore);

        // Alvedex
        r.Add("Alvedex", "GET", "Session", Session);
        r.Add("Alvedex", "DELETE", "Session", Logout);
        r.Add("Alvedex", "GET", "UserProfile", GetProfile);
        r.Add("Alvedex", "PUT", "UserProfile", UpdateProfile);
        r.Add("Alvedex", "POST", "UserProfile", UpdateProfile);
        r.Add("Alvedex", "POST", "UserProfileImage", UpdateProfile);
        r.Add("Alvedex", "GET", "ProfileImage/{sa}", ProfileImage);
        r.Add("Alvedex", "GET", "ServiceAccount", GetServiceAccount);
        r.Add("Alvedex", "POST", "ServiceAccount", PostServiceAccount);
        r.Add("Alvedex", "GET", "Coach", q => Out.Ok(new JsonObject { ["data"] = s.Coaches.DeepClone() }));
        r.Add("Alvedex", "GET", "FoodLog", FoodLogHistory);
        r.Add("Alvedex", "POST", "FoodLog", SubmitFoodLog);
        r.Add("Alvedex", "PUT", "FoodLog", SetFoodLogRead);
        r.Add("Alvedex", "DELETE", "FoodLog", DeleteFoodLog);
        r.Add("Alvedex", "GET", "FoodLogImage/{id}", FoodLogImage);
        r.Add("Alvedex", "POST", "FoodLogComment", FoodLogComment);
        r.Add("Alvedex", "GET", "LeaderboardList", LeaderboardList);

        // Renvivel
        r.Add("Renvivel", "GET", "hPointsRanking", HPointsRanking);
        r.Add("Renvivel", "GET", "userLessonData", UserLessonData);
        r.Add("Renvivel", "POST", "userStartLesson", q => LessonAction(q, "start"));
        r.Add("Renvivel", "POST", "userLessonProgress", q => LessonAction(q, "progress"));
        r.Add("Renvivel", "POST", "userCompleteLesson", q => LessonAction(q, "complete"));
        r.Add("Renvivel", "POST", "submitFoodLog", q => Auth(q) == null ? Unauthorized() : Out.Ok());

        // the maker's web pages that the settings open in the web view (www.dnaservice.example)
        foreach (var (path, title) in new[] { ("terms", "Terms of Service"), ("privacy", "Privacy Policy"), ("faq", "Frequently asked questions") })
            r.Add("Maker", "GET", path, q => Out.Text("<html><body><h1>" + title + "</h1><p>" + title + " of the health-coaching app.</p></body></html>", "text/html; charset=utf-8"));
    }

    // ================= helpers =================

    static IResult Unauthorized() => Out.Fail(401, "sessionExpired");

    /// <summary>The signed-in account named by serviceAccount + tokenId (form or query).</summary>
    Account Auth(Req q)
    {
        var sa = q.P("serviceAccount");
        var token = q.P("tokenId");
        if (string.IsNullOrEmpty(sa) || string.IsNullOrEmpty(token)) return null;
        return s.Sessions.TryGetValue(token, out var owner) && owner == sa ? s.ByServiceAccount(sa) : null;
    }

    static string B64Url(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static byte[] FromB64Url(string t)
    {
        t = t.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(t.PadRight(t.Length + (4 - t.Length % 4) % 4, '='));
    }

    string MakeJwt(Account a)
    {
        var header = B64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        var payload = B64Url(Encoding.UTF8.GetBytes(new JsonObject
        {
            ["sub"] = a.ServiceAccount, ["account"] = a.Name, ["product"] = s.ProductCode,
            ["iat"] = Store.Now, ["exp"] = Store.Now + 3600,
        }.ToJsonString()));
        var sig = B64Url(HMACSHA256.HashData(s.JwtKey, Encoding.ASCII.GetBytes(header + "." + payload)));
        return header + "." + payload + "." + sig;
    }

    Account FromJwt(string jwt)
    {
        try
        {
            var parts = (jwt ?? "").Split('.');
            if (parts.Length != 3) return null;
            var sig = B64Url(HMACSHA256.HashData(s.JwtKey, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1])));
            if (sig != parts[2]) return null;
            var payload = JsonNode.Parse(FromB64Url(parts[1]));
            if ((long)payload["exp"] < Store.Now) return null;
            return s.ByServiceAccount((string)payload["sub"]);
        }
        catch { return null; }
    }

    /// <summary>All the request's fields, case-insensitive, with JSON-object fields (the app's
    /// grouped "group.key" fields, e.g. property={...}) opened up beneath the top-level ones.</summary>
    static Dictionary<string, string> Fields(Req q)
    {
        var all = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var kv in q.Ctx.Request.Query) all.TryAdd(kv.Key, kv.Value.Count > 0 ? kv.Value[0] : "");
        foreach (var kv in q.Form) all[kv.Key] = kv.Value;
        foreach (var kv in all.ToList())
        {
            var v = kv.Value?.Trim() ?? "";
            if (!v.StartsWith("{")) continue;
            try
            {
                foreach (var inner in JsonNode.Parse(v).AsObject())
                    all.TryAdd(inner.Key, inner.Value is JsonValue jv ? jv.ToString() : inner.Value?.ToJsonString());
            }
            catch { }
        }
        return all;
    }

    static string Get(Dictionary<string, string> f, params string[] names)
    {
        foreach (var n in names)
            if (f.TryGetValue(n, out var v) && !string.IsNullOrWhiteSpace(v)) return v.Trim();
        return null;
    }

    static double? Num(string v) =>
        double.TryParse(v, NumberStyles.Float, Inv, out var d) ? d : null;

    static string Gender(string v)
    {
        if (string.IsNullOrEmpty(v)) return null;
        v = v.Trim().ToLowerInvariant();
        if (v.StartsWith("m") || v == "0") return "m";
        if (v.StartsWith("f") || v == "1") return "f";
        return null;
    }

    static string Birthday(string v)
    {
        if (string.IsNullOrEmpty(v)) return null;
        foreach (var fmt in new[] { "yyyy-MM-dd", "yyyyMMdd", "yyyy-M-d", "yyyy/MM/dd", "yyyyMM", "yyyy-MM" })
            if (DateTime.TryParseExact(v.Trim(), fmt, Inv, DateTimeStyles.None, out var d)) return Store.Day(d);
        return DateTime.TryParse(v, Inv, DateTimeStyles.None, out var any) ? Store.Day(any) : null;
    }

    /// <summary>Copies the personal fields the request names into the account.</summary>
    static void ApplyPersonal(Account a, Dictionary<string, string> f)
    {
        a.FirstName = Get(f, "firstName", "first_name") ?? a.FirstName;
        a.LastName = Get(f, "lastName", "last_name") ?? a.LastName;
        a.NickName = Get(f, "nickName", "nick_name", "nickname") ?? a.NickName;
        a.Phone = Get(f, "phone", "mobile") ?? a.Phone;
        a.Email = Get(f, "email") ?? a.Email;
        a.Gender = Gender(Get(f, "gender")) ?? a.Gender;
        a.Birthday = Birthday(Get(f, "birthday", "dob")) ?? a.Birthday;
        a.Height = Num(Get(f, "height")) ?? a.Height;
        a.Weight = Num(Get(f, "weight")) ?? a.Weight;
        a.Waist = Num(Get(f, "waistCircumference", "waist")) ?? a.Waist;
        a.Exercise = Num(Get(f, "exercise", "exerciseLevel")) ?? a.Exercise;
        var eth = Num(Get(f, "ethnicity"));
        if (eth.HasValue) a.Ethnicity = (int)eth.Value;
    }

    /// <summary>The Alvedex host as the app reaches it: the test host's port 90 in a debug build, else svcapi.</summary>
    static string AlvedexOrigin(Req q)
    {
        if (q.Host.StartsWith("service.testing.dnaservice.example", StringComparison.OrdinalIgnoreCase))
            return "http://service.testing.dnaservice.example:90";
        if (q.Host.EndsWith(".dnaservice.example", StringComparison.OrdinalIgnoreCase)) return "https://svcapi.dnaservice.example";
        return q.Origin;
    }

    string ProfileImageUrl(Req q, Account a) =>
        AlvedexOrigin(q) + "/v1/ProfileImage/" + a.ServiceAccount + "?v=" + a.ProfileImageVersion;

    string CoachImageUrl(Req q, string coachServiceAccount) =>
        AlvedexOrigin(q) + "/v1/ProfileImage/" + coachServiceAccount;

    static JsonArray SampleStatus(Account a)
    {
        var arr = new JsonArray();
        foreach (var (state, time) in a.KitStatus.OrderBy(k => Array.IndexOf(KitStates, k.State)))
            arr.Add(new JsonObject
            {
                ["state"] = state, ["stateId"] = Array.IndexOf(KitStates, state) + 1,
                ["time"] = time, ["date"] = Store.Local(time).ToString("yyyy-MM-dd HH:mm:ss", Inv),
            });
        return arr;
    }

    /// <summary>The user's profile as the maker's services return it.</summary>
    JsonObject Profile(Req q, Account a) => new JsonObject
    {
        ["serviceAccount"] = a.ServiceAccount,
        ["account"] = a.Name,
        ["username"] = a.Name,
        ["email"] = a.Email,
        ["firstName"] = a.FirstName,
        ["lastName"] = a.LastName,
        ["nickName"] = string.IsNullOrEmpty(a.NickName) ? (a.FirstName + " " + a.LastName).Trim() : a.NickName,
        ["phone"] = a.Phone,
        ["gender"] = a.Gender,
        ["birthday"] = a.Birthday,
        ["height"] = a.Height,
        ["weight"] = a.Weight,
        ["waistCircumference"] = a.Waist,
        ["exercise"] = a.Exercise,
        ["ethnicity"] = a.Ethnicity,
        ["kit"] = a.Kit,
        ["selectedCoach"] = a.SelectedCoach,
        ["participateLeaderboard"] = a.ParticipateLeaderboard,
        ["profileImage"] = ProfileImageUrl(q, a),
        ["userType"] = 0,
        ["hasGoalData"] = a.GoalData != null,
        ["goalData"] = a.GoalData?.DeepClone(),
        ["extraData"] = a.ExtraData?.DeepClone() ?? new JsonObject { ["motivation"] = 0, ["healthCommitment"] = 0, ["selectedCoach"] = a.SelectedCoach },
        ["deviceTokens"] = new JsonArray(a.DeviceTokens.Select(t => (JsonNode)t).ToArray()),
        ["sampleStatus"] = SampleStatus(a),
    };

    // ================= Skytree =================

    IResult AppConfiguration(Req q) => Out.Json(new JsonObject { ["application"] = s.Config.DeepClone() });

    IResult LocalizationContent(Req q)
    {
        var lang = (q.P("language") ?? "english").Trim().ToLowerInvariant();
        var file = Path.Combine(s.DataDir, "localization", lang + ".txt");
        if (lang.Contains('/') || lang.Contains('\\') || lang.Contains("..") || !File.Exists(file))
            file = Path.Combine(s.DataDir, "localization", "english.txt");
        return Out.Text(File.ReadAllText(file));
    }

    IResult UserHealthData(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        s.EnsureLessons(a);
        var today = Store.Day(DateTime.Today);
        a.Steps.TryGetValue(today, out int stepsToday);

        var weights = new JsonArray();
        foreach (var kv in a.Weights) weights.Add(new JsonObject { [kv.Key.ToString(Inv)] = kv.Value });
        var steps = new JsonArray();
        var scores = new JsonArray();
        foreach (var kv in a.Steps)
        {
            var ts = Store.Unix(DateTime.ParseExact(kv.Key, "yyyy-MM-dd", Inv)).ToString(Inv);
            steps.Add(new JsonObject { [ts] = kv.Value });
            scores.Add(new JsonObject { [ts] = Store.PointsOn(a, kv.Key) });
        }
        int goalPoints = (int?)a.GoalData?["goalHealthPoints"] ?? 1000;
        var lessons = Enumerable.Range(1, Store.LessonCount).Select(i => a.Lessons[i]).ToList();

        return Out.Json(new JsonObject
        {
            ["statusCode"] = 200,
            ["entitleLuckyDrawScore"] = 10000,
            ["dailySuggestedHScore"] = goalPoints > 0 ? goalPoints : 1000,
            ["hScoreMonth"] = Store.PointsSince(a, 30),
            ["lastUpdatedTime"] = Store.Now,
            ["hScoreToday"] = Store.PointsOn(a, today),
            ["stepsToday"] = stepsToday,
            ["weightToday"] = a.Weights.Count > 0 ? a.Weights.Last().Value : a.Weight,
            ["caloriesConsumedToday"] = a.FoodLogs.Where(f => Store.Day(Store.Local(f.CreateDate)) == today).Sum(f => f.Calories),
            ["lessonProgress"] = new JsonArray(lessons.Select(l => (JsonNode)(l.Completed ? 1 : 0)).ToArray()),
            ["lessonUnlockProgress"] = new JsonArray(lessons.Select(l => (JsonNode)(l.UnlockDate <= Store.Now ? 1 : 0)).ToArray()),
            ["historyData"] = new JsonObject { ["Weight"] = weights, ["HealthScore"] = scores, ["Steps"] = steps },
            ["UserData"] = new JsonObject
            {
                ["service_account"] = a.ServiceAccount,
                ["nick_name"] = Profile(q, a)["nickName"]?.DeepClone(),
                ["participate_in_leader_board"] = a.ParticipateLeaderboard,
            },
        });
    }

    IResult SubmitHealthData(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var type = (q.P("type") ?? "").Trim();
        var data = Num(q.P("data")) ?? 0;
        switch (type.ToLowerInvariant())
        {
            case "steps":
                var hist = q.P("histData");
                if (string.IsNullOrWhiteSpace(hist)) return Out.Fail(400, "invalidHealthData");
                JsonObject days;
                try { days = JsonNode.Parse(hist).AsObject(); }
                catch { return Out.Fail(400, "invalidHealthData"); }
                foreach (var kv in days)
                {
                    if (!DateTime.TryParseExact(kv.Key, "yyyy-MM-dd", Inv, DateTimeStyles.None, out var d)) continue;
                    var n = Num(kv.Value?.ToString());
                    if (n.HasValue && n.Value >= 0) a.Steps[Store.Day(d)] = (int)n.Value;
                }
                break;
            case "weight":
                if (data <= 0 || data >= 1000) return Out.Fail(400, "invalidWeight");
                // one weight a day: today's reading replaces an earlier one of today
                foreach (var t in a.Weights.Keys.Where(t => Store.Day(Store.Local(t)) == Store.Day(DateTime.Today)).ToList()) a.Weights.Remove(t);
                a.Weights[Store.Now] = Math.Round(data, 2);
                a.Weight = Math.Round(data, 2);
                break;
            case "foodlog":
                break;   // meals count from the food logs themselves
            default:
                return Out.Fail(400, "invalidHealthData");
        }
        return Out.Ok(new JsonObject { ["hScoreToday"] = Store.PointsOn(a, Store.Day(DateTime.Today)) });
    }

    // ================= Register =================

    IResult AccountAvailable(Req q)
    {
        var name = (q.P("account") ?? "").Trim();
        if (name.Length == 0) return Out.Fail(400, "cannotBeEmpty");
        if (s.Accounts.ContainsKey(name)) return Out.Fail(409, "accountAlreadyExists");
        return Out.Status(200, 200, "accountAvailable");
    }

    IResult CreateAccount(Req q)
    {
        var f = Fields(q);
        var name = Get(f, "account", "username", "email")?.ToLowerInvariant();
        var pwd = Get(f, "pwd", "password");
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd)) return Out.Fail(400, "cannotBeEmpty");
        if (s.Accounts.ContainsKey(name)) return Out.Fail(409, "accountAlreadyExists");
        var kit = Store.NormalizeKit(Get(f, "kit", "kitcode", "barcode"));
        if (kit.Length > 0)
        {
            if (!s.Kits.TryGetValue(kit, out var owner)) return Out.Fail(400, "Collection_Kit_Invalid");
            if (owner != "") return Out.Fail(409, "Collection_Kit_Used");
        }

        var a = new Account
        {
            Name = name, Password = pwd, ServiceAccount = s.NewServiceAccount(),
            Email = name.Contains('@') ? name : "", Kit = kit, CreatedAt = Store.Now,
        };
        ApplyPersonal(a, f);
        foreach (var kv in q.Form) if (kv.Key != "pwd" && kv.Key != "password") a.RegistrationFields[kv.Key] = kv.Value;
        a.KitStatus.Add(("Registered", Store.Now));
        if (a.Weight > 0) a.Weights[Store.Now] = a.Weight;
        s.EnsureLessons(a);
        if (kit.Length > 0) s.Kits[kit] = name;
        s.Accounts[name] = a;
        return Out.Status(201, 151, "accountCreated", new JsonObject { ["serviceAccount"] = a.ServiceAccount, ["account"] = name });
    }

    IResult Login(Req q)
    {
        var name = (q.P("account") ?? q.P("username") ?? "").Trim();
        var pwd = q.P("pwd") ?? q.P("password");
        if (name.Length == 0 || string.IsNullOrEmpty(pwd)) return Out.Fail(400, "cannotBeEmpty");
        if (!s.Accounts.TryGetValue(name, out var a)) return Out.Fail(401, "invalidAccountOrPassword");
        if (Store.PasswordMatches(a.TempPassword, pwd))
        {
            a.Password = a.TempPassword;   // the mailed password becomes the password
            a.TempPassword = null;
        }
        else if (!Store.PasswordMatches(a.Password, pwd)) return Out.Fail(401, "invalidAccountOrPassword");

        var token = s.IssueSession(a);
        var o = Profile(q, a);
        o["tokenId"] = token;
        return Out.Ok(o);
    }

    IResult ChangePassword(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var oldPwd = q.P("oldPwd");
        var newPwd = q.P("newPwd");
        if (string.IsNullOrEmpty(oldPwd) || string.IsNullOrEmpty(newPwd)) return Out.Fail(400, "cannotBeEmpty");
        if (!Store.PasswordMatches(a.Password, oldPwd)) return Out.Fail(401, "wrongCurrentPassword");
        if (newPwd.Length < 8) return Out.Fail(400, "pwdFormatError");
        a.Password = newPwd;
        a.TempPassword = null;
        return Out.Status(200, 200, "passwordChanged");
    }

    IResult ForgotPassword(Req q)
    {
        var name = (q.P("account") ?? q.P("email") ?? "").Trim();
        if (name.Length == 0) return Out.Fail(400, "cannotBeEmpty");
        var a = s.Accounts.TryGetValue(name, out var found) ? found
              : s.Accounts.Values.FirstOrDefault(x => string.Equals(x.Email, name, StringComparison.OrdinalIgnoreCase));
        if (a == null) return Out.Fail(404, "accountNotFound");
        a.TempPassword = "Tmp" + Store.NewToken()[..8] + "!";
        s.Outbox.Add(new JsonObject
        {
            ["to"] = string.IsNullOrEmpty(a.Email) ? a.Name : a.Email,
            ["subject"] = "Your password reset",
            ["lang"] = q.P("lang") ?? "en",
            ["account"] = a.Name,
            ["temporaryPassword"] = a.TempPassword,
            ["time"] = Store.Now,
        });
        return Out.Status(200, 200, "resetPasswordEmailSent");
    }

    IResult CollectionKit(Req q)
    {
        var kit = Store.NormalizeKit(q.P("kit"));
        if (kit.Length == 0) return Out.Fail(400, "cannotBeEmpty");
        if (!s.Kits.TryGetValue(kit, out var owner)) return Out.Fail(404, "Collection_Kit_Invalid");
        if (owner != "") return Out.Fail(409, "Collection_Kit_Used");
        return Out.Status(200, 200, "Collection_Kit_Valid");
    }

    IResult LabReportStatus(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var o = new JsonObject
        {
            ["kit"] = a.Kit,
            ["sampleStatus"] = SampleStatus(a),
            ["reportComplete"] = a.KitStatus.Any(k => k.State == "ReportComplete"),
            ["hasGoalData"] = a.GoalData != null,
            ["goalData"] = a.GoalData?.DeepClone(),
            ["selectedCoach"] = a.SelectedCoach,
        };
        return Out.Ok(o);
    }

    IResult Report(Req q)
    {
        var a = FromJwt(q.P("jwt"));
        if (a == null) return Out.Fail(401, "sessionExpired");
        var name = (q.P("reportName") ?? "").ToLowerInvariant();
        var type = (q.P("reportType") ?? "").ToLowerInvariant();
        bool hscore = name == "h-score" || type == "hscorereport";
        string html = "";
        if (hscore)
        {
            if (a.HScores.Count > 0) html = HScoreHtml(a);
        }
        else if (a.KitStatus.Any(k => k.State == "ReportComplete"))
        {
            html = DnaHtml(a);
        }
        return Out.Ok(new JsonObject { ["report"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(html)) });
    }

    static string Esc(string t) => System.Net.WebUtility.HtmlEncode(t ?? "");

    static string DnaHtml(Account a) =>
        "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>DNA report</title>" +
        "<script>var /*APPLANG*/</script></head><body>" +
        "<h1>DNA report for " + Esc((a.FirstName + " " + a.LastName).Trim()) + "</h1>" +
        "<p>Kit " + Esc(a.Kit) + "</p>" +
        "<ul><li>Weight management: carbohydrate sensitivity, moderate</li>" +
        "<li>Fat metabolism: normal</li><li>Caffeine metabolism: fast</li>" +
        "<li>Vitamin D need: raised</li><li>Exercise response: endurance</li></ul>" +
        "</body></html>";

    static string HScoreHtml(Account a)
    {
        var sb = new StringBuilder();
        sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>H score</title>");
        sb.Append("<script>var /*APPLANG*/</script></head><body>");
        sb.Append("<h1>Your H score: ").Append(a.HScores.Last().Value.ToString("0", Inv)).Append("</h1><ul>");
        foreach (var kv in a.HScores)
            sb.Append("<li>").Append(Store.Local(kv.Key).ToString("yyyy-MM-dd", Inv)).Append(": ")
              .Append(kv.Value.ToString("0", Inv)).Append("</li>");
        sb.Append("</ul><p><a href=\"uniwebview://retakeHScore\">Retake the H score</a></p></body></html>");
        return sb.ToString();
    }

    JsonObject HScoreMetadata(Account a) => new JsonObject
    {
        ["weight"] = a.Weight, ["height"] = a.Height, ["waistCircumference"] = a.Waist,
        ["birthday"] = a.Birthday, ["gender"] = a.Gender, ["exercise"] = a.Exercise, ["ethnicity"] = a.Ethnicity,
    };

    static JsonObject ScoreNode(double score) =>
        new JsonObject { ["mydnaplus"] = new JsonObject { ["health"] = new JsonObject { ["score"] = Math.Round(score, 1) } } };

    IResult GetHScore(Req q)
    {
        var a = FromJwt(q.P("jwt"));
        if (a == null) return Out.Fail(401, "sessionExpired");
        // the earlier scores; the latest one is the current score (mydnaplus)
        var history = new JsonObject();
        foreach (var kv in a.HScores.SkipLast(1)) history[kv.Key.ToString(Inv)] = ScoreNode(kv.Value);
        var o = new JsonObject { ["metadata"] = HScoreMetadata(a), ["history"] = history };
        if (a.HScores.Count > 0) o["mydnaplus"] = ScoreNode(a.HScores.Last().Value)["mydnaplus"]!.DeepClone();
        return Out.Ok(o);
    }

    /// <summary>A plain health score from BMI, waist, age and exercise: 0-100, higher is better.</summary>
    static double ComputeHScore(Account a)
    {
        double score = 80;
        if (a.Height > 0 && a.Weight > 0)
        {
            double bmi = a.Weight / Math.Pow(a.Height / 100.0, 2);
            score -= Math.Abs(bmi - 22) * 3;
        }
        if (a.Waist > 0) score -= Math.Max(0, a.Waist - (a.Gender == "f" ? 80 : 90)) * 0.5;
        if (a.Exercise >= 0) score += a.Exercise * 4;
        return Math.Clamp(Math.Round(score), 10, 99);
    }

    IResult PostHScore(Req q)
    {
        var a = FromJwt(q.P("jwt"));
        if (a == null) return Out.Fail(401, "sessionExpired");
        var f = Fields(q);
        ApplyPersonal(a, f);
        if (a.Height <= 0 || a.Weight <= 0) return Out.Fail(400, "checkFields");
        long now = Store.Now;
        while (a.HScores.ContainsKey(now)) now++;
        a.HScores[now] = ComputeHScore(a);
        return Out.Ok(new JsonObject { ["score"] = a.HScores[now] });
    }

    // ================= Alvedex =================

    IResult Session(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        return Out.Ok(new JsonObject { ["jwt"] = MakeJwt(a) });
    }

    IResult Logout(Req q)
    {
        var token = q.P("tokenId");
        if (token != null) s.Sessions.Remove(token);
        return Out.Ok();
    }

    IResult GetProfile(Req q)
    {
        var a = Auth(q);
        return a == null ? Unauthorized() : Out.Ok(Profile(q, a));
    }

    /// <summary>Every profile update: personal info, nickname, goal data, leaderboard, device token,
    /// password (oldPwd/newPwd) and the picture (a file part, any field name).</summary>
    IResult UpdateProfile(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var f = new Dictionary<string, string>(q.Form, StringComparer.OrdinalIgnoreCase);
        var w = Num(Get(f, "weight"));
        if (w.HasValue && (w <= 0 || w >= 1000)) return Out.Fail(400, "invalidWeight");

        if (Get(f, "newPwd") != null)
        {
            if (!Store.PasswordMatches(a.Password, Get(f, "oldPwd"))) return Out.Fail(401, "wrongCurrentPassword");
            if (Get(f, "newPwd").Length < 8) return Out.Fail(400, "pwdFormatError");
            a.Password = Get(f, "newPwd");
        }
        if (Get(f, "goalData") != null)
        {
            try { a.GoalData = JsonNode.Parse(Get(f, "goalData")).AsObject(); }
            catch { return Out.Fail(400, "invalidGoalData"); }
        }
        if (Get(f, "extraData") != null)
        {
            try
            {
                a.ExtraData = JsonNode.Parse(Get(f, "extraData")).AsObject();
                var coach = (string)a.ExtraData["selectedCoach"];
                if (!string.IsNullOrEmpty(coach)) a.SelectedCoach = coach;
            }
            catch { return Out.Fail(400, "invalidGoalData"); }
        }
        var participate = Get(f, "isParticipate", "participateLeaderboard");
        if (participate != null) a.ParticipateLeaderboard = participate == "1" || participate.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0;

        var device = Get(f, "deviceToken");
        if (device != null)
        {
            if (string.Equals(Get(f, "action"), "disable-device-token", StringComparison.OrdinalIgnoreCase)) a.DeviceTokens.Remove(device);
            else if (!a.DeviceTokens.Contains(device)) a.DeviceTokens.Add(device);
        }

        var file = q.Files.FirstOrDefault();
        if (file.Data != null && file.Data.Length > 0)
        {
            a.ProfileImage = file.Data;
            a.ProfileImageType = string.IsNullOrEmpty(file.ContentType) || file.ContentType == "application/octet-stream" ? "image/jpeg" : file.ContentType;
            a.ProfileImageVersion++;
        }
        else if (q.Path.Equals("UserProfileImage", StringComparison.OrdinalIgnoreCase))
            return Out.Fail(400, "updateProfilePicFail");

        ApplyPersonal(a, f);   // the weight history grows through Skytree submitHealthData
        return Out.Ok(Profile(q, a));
    }

    IResult ProfileImage(Req q, Dictionary<string, string> args)
    {
        var a = s.ByServiceAccount(args["sa"]);
        if (a?.ProfileImage != null) return Out.Bytes(a.ProfileImage, a.ProfileImageType);
        if (a == null && s.CoachByServiceAccount(args["sa"]) == null) return Out.Fail(404, "notFound");
        return Out.Bytes(s.AvatarPicture, "image/png");
    }

    IResult GetServiceAccount(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        return Out.Ok(new JsonObject
        {
            ["serviceAccount"] = a.ServiceAccount, ["selectedCoach"] = a.SelectedCoach,
            ["coach"] = s.CoachById(a.SelectedCoach)?.DeepClone(),
        });
    }

    IResult PostServiceAccount(Req q)
    {
        // The coach choice carries only serviceAccount (no tokenId), as the app sends it.
        var a = s.ByServiceAccount(q.P("serviceAccount"));
        if (a == null) return Out.Fail(401, "sessionExpired");
        if (!string.Equals(q.P("action"), "assign_coach", StringComparison.OrdinalIgnoreCase)) return Out.Fail(400, "unknownAction");
        var coach = (q.P("pseudoCoachId") ?? "").Trim();
        if (coach.Length == 0) return Out.Fail(400, "cannotBeEmpty");
        a.SelectedCoach = coach;
        a.ExtraData ??= new JsonObject { ["motivation"] = 0, ["healthCommitment"] = 0 };
        a.ExtraData["selectedCoach"] = coach;
        if (s.CoachById(coach) == null) Console.WriteLine("[server] note: coach '" + coach + "' is not in data/coaches.json");
        return Out.Ok(new JsonObject { ["selectedCoach"] = coach });
    }

    JsonObject FoodLogJson(Req q, FoodLog f)
    {
        var comments = new JsonArray();
        int i = 0;
        foreach (var c in f.Comments)
        {
            var coach = s.CoachByServiceAccount(c.ServiceAccount);
            comments.Add(new JsonObject
            {
                [(++i).ToString(Inv)] = new JsonObject
                {
                    ["comment"] = c.Comment,
                    ["nickname"] = c.Nickname,
                    ["profileImage"] = CoachImageUrl(q, c.ServiceAccount),
                    ["serviceAccount"] = c.ServiceAccount,
                    ["isCoach"] = coach != null,
                },
            });
        }
        var o = new JsonObject
        {
            ["createDate"] = f.CreateDate.ToString(Inv),
            ["foodLogId"] = f.Id,
            ["calories"] = f.Calories,
            ["hasUpdated"] = f.HasUpdated,
            ["isClosed"] = f.IsClosed,
            ["pictureUrl"] = AlvedexOrigin(q) + "/v1/FoodLogImage/" + f.Id,
            ["bld"] = f.Title,
            ["comments"] = comments,
            ["tags"] = new JsonArray(f.Tags.Select(t => (JsonNode)t).ToArray()),
        };
        if (f.Rate != null) o["rate"] = f.Rate;
        return o;
    }

    IResult FoodLogHistory(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        int limit = int.TryParse(q.P("limit"), out var l) && l > 0 ? l : 10000;
        var data = new JsonArray();
        foreach (var group in a.FoodLogs.OrderByDescending(f => f.CreateDate).Take(limit)
                                        .GroupBy(f => Store.Day(Store.Local(f.CreateDate))))
        {
            var items = new JsonArray();
            foreach (var f in group) items.Add(FoodLogJson(q, f));
            data.Add(new JsonObject { ["date"] = group.Key, ["data"] = items });
        }
        return Out.Ok(new JsonObject { ["data"] = data });
    }

    IResult SubmitFoodLog(Req q)
    {
        var a = Auth(q);
        if (a == null) return Out.Json(new JsonArray(new JsonObject { ["statusCode"] = 401, ["statusMessage"] = "sessionExpired" }), 401);
        var title = (q.P("foodTitle") ?? "").Trim();
        var file = q.Files.FirstOrDefault();
        if (title.Length == 0 || file.Data == null || file.Data.Length == 0)
            return Out.Json(new JsonArray(new JsonObject { ["statusCode"] = 400, ["statusMessage"] = "cannotBeEmpty" }), 400);
        var log = new FoodLog
        {
            Id = s.NewFoodLogId(), Title = title, CreateDate = Store.Now, Picture = file.Data,
            PictureType = string.IsNullOrEmpty(file.ContentType) || file.ContentType == "application/octet-stream" ? "image/jpeg" : file.ContentType,
        };
        a.FoodLogs.Add(log);
        return Out.Json(new JsonArray(new JsonObject { ["statusCode"] = 200, ["statusMessage"] = "success", ["foodLogId"] = log.Id }));
    }

    FoodLog FindFoodLog(Account a, string id) =>
        int.TryParse(id, out var n) ? a.FoodLogs.FirstOrDefault(f => f.Id == n) : null;

    IResult SetFoodLogRead(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var log = FindFoodLog(a, q.P("id") ?? q.P("foodLogId"));
        if (log == null) return Out.Fail(404, "foodLogNotFound");
        if (!string.Equals(q.P("action") ?? "read", "read", StringComparison.OrdinalIgnoreCase)) return Out.Fail(400, "unknownAction");
        log.HasUpdated = false;
        return Out.Ok();
    }

    IResult DeleteFoodLog(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var log = FindFoodLog(a, q.P("foodLogId") ?? q.P("id"));
        if (log == null) return Out.Fail(404, "foodLogNotFound");
        a.FoodLogs.Remove(log);
        return Out.Ok();
    }

    IResult FoodLogImage(Req q, Dictionary<string, string> args)
    {
        // The app appends serviceAccount/uid/tokenId to the picture URL; the picture is the owner's.
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var log = FindFoodLog(a, args["id"]);
        return log == null ? Out.Fail(404, "foodLogNotFound") : Out.Bytes(log.Picture ?? s.FoodPicture, log.PictureType);
    }

    IResult FoodLogComment(Req q)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        var log = FindFoodLog(a, q.P("foodLogId"));
        if (log == null) return Out.Fail(404, "foodLogNotFound");
        var text = (q.P("comment") ?? "").Trim();
        if (text.Length == 0) return Out.Fail(400, "cannotBeEmpty");
        var nick = Profile(q, a)["nickName"]?.ToString();
        log.Comments.Add((a.ServiceAccount, nick, text));
        return Out.Ok();
    }

    IResult LeaderboardList(Req q)
    {
        var wanted = (q.P("serviceAccounts") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var data = new JsonArray();
        foreach (var sa in wanted)
        {
            var a = s.ByServiceAccount(sa);
            if (a == null) continue;
            data.Add(new JsonObject
            {
                ["service_account"] = a.ServiceAccount,
                ["nick_name"] = Profile(q, a)["nickName"]?.DeepClone(),
                ["profile_image"] = ProfileImageUrl(q, a),
            });
        }
        return Out.Ok(new JsonObject { ["data"] = data });
    }

    // ================= Renvivel =================

    IResult HPointsRanking(Req q)
    {
        var me = Auth(q);
        if (me == null) return Unauthorized();
        var ranked = s.Accounts.Values.Where(a => a.ParticipateLeaderboard == 1)
            .Select(a => (a, points: Store.PointsSince(a, 7)))
            .OrderByDescending(x => x.points).ThenBy(x => x.a.ServiceAccount).ToList();
        var rankings = new JsonArray();
        int myRank = 0;
        for (int i = 0; i < ranked.Count; i++)
        {
            rankings.Add(new JsonObject
            {
                ["rank"] = i + 1,
                ["serviceAccount"] = ranked[i].a.ServiceAccount,
                ["totalHPoints"] = ranked[i].points.ToString(Inv),
            });
            if (ranked[i].a == me) myRank = i + 1;
        }
        return Out.Ok(new JsonObject
        {
            ["rankings"] = rankings,
            ["myRank"] = myRank,
            ["myPoints"] = Store.PointsSince(me, 7),
        });
    }

    JsonObject LessonsJson(Account a)
    {
        s.EnsureLessons(a);
        var lessons = new JsonArray();
        foreach (var kv in a.Lessons.OrderBy(k => k.Key))
            lessons.Add(new JsonObject
            {
                ["user_id"] = int.TryParse(a.ServiceAccount.TrimStart('S', 'A'), out var uid) ? uid : 0,
                ["lesson_id"] = kv.Key,
                ["unlock_date"] = kv.Value.UnlockDate,
                ["completed"] = kv.Value.Completed,
                ["completeTime"] = kv.Value.CompleteTime,
                ["userStartTime"] = kv.Value.StartTime,
                ["page"] = kv.Value.Page,
            });
        return new JsonObject { ["success"] = 1, ["lessons"] = lessons };
    }

    IResult UserLessonData(Req q)
    {
        var a = Auth(q);
        return a == null ? Unauthorized() : Out.Json(LessonsJson(a));
    }

    IResult LessonAction(Req q, string action)
    {
        var a = Auth(q);
        if (a == null) return Unauthorized();
        s.EnsureLessons(a);
        if (!int.TryParse(q.P("lessonId"), out var id) || !a.Lessons.TryGetValue(id, out var lesson))
            return Out.Json(new JsonObject { ["success"] = 0, ["statusMessage"] = "LESSON_NOT_AVAILABLE" }, 404);
        if (lesson.UnlockDate > Store.Now)
            return Out.Json(new JsonObject { ["success"] = 0, ["statusMessage"] = "LESSON_NOT_AVAILABLE" }, 403);
        switch (action)
        {
            case "start":
                if (lesson.StartTime == 0) lesson.StartTime = Store.Now;
                break;
            case "progress":
                if (int.TryParse(q.P("page"), out var page)) lesson.Page = Math.Max(lesson.Page, page);
                break;
            case "complete":
                if (lesson.StartTime == 0) lesson.StartTime = Store.Now;
                lesson.Completed = true;
                lesson.CompleteTime = Store.Now;
                break;
        }
        var o = LessonsJson(a);
        return Out.Json(o);
    }
}
