// Stands in for the third-party services the app calls: Validic (api.validic.com, app.validic.com),
// Checkfront (the booking API named by the app configuration), Pushy (api.pushy.me) and the asset host
// (asset bundles named by the app configuration).
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServerStandIn;

/// <summary>
/// Answers the app's Validic, Checkfront, Pushy and asset-host calls from in-memory Store state
/// instead of the real services. Register maps each route to a handler. Validic users and their
/// synced sources live in ValidicUsers, Checkfront sessions and bookings in BookingSessions and
/// Bookings, and pushes in Pushes.
/// </summary>
public class ThirdParty
{
    readonly Store s;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public ThirdParty(Store store) { s = store; }

    public void Register(Router r)
    {
        r.Add("ValidicApi", "POST", "organizations/{org}/users.json", ValidicCreateUser);
        r.Add("ValidicApi", "GET", "organizations/{org}/users.json", ValidicFindUser);
        r.Add("ValidicApi", "GET", "organizations/{org}/users/{id}/refresh_token.json", ValidicRefreshToken);
        r.Add("ValidicApi", "GET", "organizations/{org}/apps.json", ValidicApps);
        r.Add("ValidicApi", "GET", "organizations/{org}/users/{id}/routine", ValidicRoutine);
        r.Add("ValidicApi", "GET", "organizations/{org}/users/{id}/routine.json", ValidicRoutine);
        r.Add("ValidicApp", "GET", "{org}/{token}/{app}", ValidicSync);
        r.Add("ValidicApp", "GET", "{org}/{token}/{app}/unsync", ValidicUnsync);
        r.Add("ValidicApp", "GET", "assets/logos/{file}", (q, a) => Out.Bytes(s.AvatarPicture, "image/png"));

        r.Add("CheckFront", "GET", "item", CfItems);
        r.Add("CheckFront", "GET", "item/{id}", CfItem);
        r.Add("CheckFront", "GET", "item/{id}/cal", CfCalendar);
        r.Add("CheckFront", "GET", "booking", CfBookingIndex);
        r.Add("CheckFront", "GET", "booking/session_id", CfSession);
        r.Add("CheckFront", "POST", "booking/session", CfSession);
        r.Add("CheckFront", "POST", "booking/create", CfCreate);
        r.Add("CheckFront", "GET", "booking/{id}", CfBooking);
        r.Add("CheckFront", "GET", "booking/{id}/note", CfNotes);
        r.Add("CheckFront", "POST", "booking/{id}/update", CfUpdate);

        r.Add("Pushy", "POST", "push", PushyPush);

        r.Add("Assets", "GET", "assetbundles/{platform}/manifest.json", (q, a) => Out.Json(s.AssetBundles.DeepClone()));
        r.Add("Assets", "GET", "assetbundles/{platform}/{key}", AssetBundle);
        r.Add("Assets", "GET", "assetbundles/{platform}/{version}/{key}", AssetBundle);
        r.Add("Assets", "GET", "videotest/{name}", VideoTest);
        r.Add("Assets", "GET", "video/{name}", VideoTest);   // the exercise and lesson streams
    }

    // ================= Validic =================

    IResult ValidicError(int code, string message) =>
        Out.Json(new JsonObject { ["code"] = code, ["message"] = message, ["errors"] = message }, code);

    bool OrgOk(Req q, Dictionary<string, string> a, string token) =>
        a["org"] == s.ValidicOrg && token == s.ValidicOrgToken;

    IResult ValidicCreateUser(Req q, Dictionary<string, string> a)
    {
        JsonNode body;
        try { body = JsonNode.Parse(q.BodyText); }
        catch { return ValidicError(400, "Invalid JSON"); }
        if (!OrgOk(q, a, (string)body?["access_token"] ?? q.P("access_token"))) return ValidicError(401, "Unauthorized");
        var uid = (string)body?["user"]?["uid"];
        if (string.IsNullOrWhiteSpace(uid)) return ValidicError(422, "uid can't be blank");
        if (s.ValidicUsers.ContainsKey(uid)) return ValidicError(409, "Uid has already been taken");
        var user = (Id: Store.NewToken()[..24], Uid: uid, Token: Store.NewToken(), Synced: new HashSet<string>(), Created: Store.Now);
        s.ValidicUsers[uid] = user;
        return Out.Json(new JsonObject
        {
            ["code"] = 201, ["message"] = "Ok",
            ["user"] = new JsonObject { ["_id"] = user.Id, ["uid"] = uid, ["access_token"] = user.Token },
        }, 201);
    }

    IResult ValidicFindUser(Req q, Dictionary<string, string> a)
    {
        if (!OrgOk(q, a, q.P("access_token"))) return ValidicError(401, "Unauthorized");
        var uid = q.P("uid");
        var users = new JsonArray();
        foreach (var u in s.ValidicUsers.Values.Where(u => uid == null || u.Uid == uid))
            users.Add(new JsonObject { ["_id"] = u.Id, ["uid"] = u.Uid });
        return Out.Json(new JsonObject
        {
            ["summary"] = new JsonObject { ["status"] = 200, ["message"] = "Ok", ["results"] = users.Count },
            ["users"] = users,
        });
    }

    (string Id, string Uid, string Token, HashSet<string> Synced, long Created)? UserById(string id)
    {
        foreach (var u in s.ValidicUsers.Values) if (u.Id == id) return u;
        return null;
    }

    (string Id, string Uid, string Token, HashSet<string> Synced, long Created)? UserByToken(string token)
    {
        foreach (var u in s.ValidicUsers.Values) if (u.Token == token) return u;
        return null;
    }

    IResult ValidicRefreshToken(Req q, Dictionary<string, string> a)
    {
        if (!OrgOk(q, a, q.P("access_token"))) return ValidicError(401, "Unauthorized");
        var u = UserById(a["id"]);
        if (u == null) return ValidicError(404, "User not found");
        return Out.Json(new JsonObject
        {
            ["code"] = 200, ["message"] = "Ok",
            ["user"] = new JsonObject { ["_id"] = u.Value.Id, ["uid"] = u.Value.Uid, ["authentication_token"] = u.Value.Token },
        });
    }

    IResult ValidicApps(Req q, Dictionary<string, string> a)
    {
        if (!OrgOk(q, a, q.P("access_token"))) return ValidicError(401, "Unauthorized");
        var u = UserByToken(q.P("authentication_token"));
        if (u == null) return ValidicError(401, "Invalid authentication_token");
        var apps = new JsonArray();
        foreach (var node in s.ValidicApps)
        {
            var app = node.DeepClone().AsObject();
            var sub = (string)app["subname"];
            bool synced = u.Value.Synced.Contains(sub);
            var since = Store.Local(u.Value.Created).ToString("yyyy-MM-ddTHH:mm:ss", Inv);
            app["first_sync"] = synced ? since : null;
            app["last_sync"] = synced ? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", Inv) : null;
            app["synced"] = synced;
            app["validated_data_available"] = synced ? "true" : "false";
            app["sync_url"] = "https://app.validic.com/" + s.ValidicOrg + "/" + u.Value.Token + "/" + sub;
            app["unsync_url"] = "https://app.validic.com/" + s.ValidicOrg + "/" + u.Value.Token + "/" + sub + "/unsync";
            app["refresh_url"] = "https://app.validic.com/" + s.ValidicOrg + "/" + u.Value.Token + "/" + sub + "/refresh";
            apps.Add(app);
        }
        return Out.Json(new JsonObject
        {
            ["summary"] = new JsonObject { ["status"] = 200, ["message"] = "Ok", ["results"] = apps.Count },
            ["apps"] = apps,
        });
    }

    IResult ValidicRoutine(Req q, Dictionary<string, string> a)
    {
        if (!OrgOk(q, a, q.P("access_token"))) return ValidicError(401, "Unauthorized");
        var u = UserById(a["id"]);
        if (u == null) return ValidicError(404, "User not found");
        if (!DateTime.TryParse(q.P("start_date"), Inv, DateTimeStyles.None, out var start)) start = DateTime.Today.AddDays(-7);
        if (!DateTime.TryParse(q.P("end_date"), Inv, DateTimeStyles.None, out var end)) end = DateTime.Today;
        var source = q.P("source");
        var routine = new JsonArray();
        foreach (var sub in u.Value.Synced.Where(x => source == null || x == source))
            for (var d = start.Date; d <= end.Date && d <= DateTime.Today; d = d.AddDays(1))
            {
                // Step counts are made up here: a hash of source, day and uid plus 3000, and for
                // today they are scaled down by the current hour. Validic returns the readings
                // that the user's devices actually uploaded.
                int steps = 3000 + Store.StableHash(sub + Store.Day(d) + u.Value.Uid) % 9000;
                if (d == DateTime.Today) steps = steps * DateTime.Now.Hour / 24;
                routine.Add(new JsonObject
                {
                    ["_id"] = Store.NewToken()[..24],
                    ["timestamp"] = d.ToString("yyyy-MM-ddT00:00:00", Inv),
                    ["utc_offset"] = "+00:00",
                    ["steps"] = steps,
                    ["source"] = sub,
                    ["source_name"] = sub,
                    ["validated"] = true,
                });
            }
        return Out.Json(new JsonObject
        {
            ["summary"] = new JsonObject { ["status"] = 200, ["message"] = "Ok", ["results"] = routine.Count },
            ["routine"] = routine,
        });
    }

    IResult ValidicSync(Req q, Dictionary<string, string> a)
    {
        var u = UserByToken(a["token"]);
        if (u == null || a["org"] != s.ValidicOrg) return Out.Text("<html><body>Unknown user</body></html>", "text/html; charset=utf-8", 404);
        if (!s.ValidicApps.Any(x => (string)x["subname"] == a["app"])) return Out.Text("<html><body>Unknown app</body></html>", "text/html; charset=utf-8", 404);
        // The source counts as synced at once, with no sign-in at the source itself. On Validic,
        // this URL first leads the user through connecting the device account.
        u.Value.Synced.Add(a["app"]);
        // The sync ends on Validic's JSON result, which the app's web view reads to close itself.
        return Out.Json(new JsonObject
        {
            ["summary"] = new JsonObject { ["status"] = 200, ["message"] = "Ok" },
            ["app"] = new JsonObject { ["subname"] = a["app"], ["synced"] = true },
        });
    }

    IResult ValidicUnsync(Req q, Dictionary<string, string> a)
    {
        var u = UserByToken(a["token"]);
        if (u == null) return ValidicError(404, "User not found");
        u.Value.Synced.Remove(a["app"]);
        return Out.Json(new JsonObject { ["code"] = 200, ["message"] = "Ok" });
    }

    // ================= Checkfront =================

    bool CfAuthorized(Req q)
    {
        var h = q.Ctx.Request.Headers.Authorization.ToString();
        if (!h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
        try
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(h[6..].Trim()));
            var cf = s.Config["thirdPartyConfig"]["checkFront"];
            return pair == (string)cf["apiKey"] + ":" + (string)cf["apiSecretKey"];
        }
        catch { return false; }
    }

    static JsonObject CfRequest(string status) => new JsonObject { ["status"] = status, ["timestamp"] = Store.Now };

    IResult CfOk(JsonObject body)
    {
        body["version"] = "3.0";
        body["request"] ??= CfRequest("OK");
        // Checkfront (PHP) writes "/" in keys as "\/", as the app expects for "booking\/index".
        var json = body.ToJsonString(Out.Options).Replace("\"booking/index\"", "\"booking\\/index\"");
        return Out.RawJson(json);
    }

    IResult CfError(int status, string message) =>
        Out.Json(new JsonObject { ["version"] = "3.0", ["request"] = new JsonObject { ["status"] = "ERROR", ["error"] = new JsonObject { ["title"] = message } } }, status);

    JsonObject Item(string id) =>
        s.CheckfrontItems.Select(i => i.AsObject()).FirstOrDefault(i => ((int)i["item_id"]).ToString(Inv) == id);

    static readonly TimeSpan SlotLength = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Open slots come from a fixed schedule here: weekdays only, every 30 minutes from 09:00 to
    /// 17:30, skipping 13:00 and 13:30. Checkfront takes availability from each item's settings in
    /// the account.
    /// </summary>
    static IEnumerable<DateTime> SlotsOn(DateTime day)
    {
        if (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) yield break;
        for (var t = day.Date.AddHours(9); t < day.Date.AddHours(18); t += SlotLength)
            if (t.Hour != 13) yield return t;   // lunch break
    }

    bool Booked(int itemId, DateTime start) =>
        s.Bookings.Any(b => b.ItemId == itemId && b.StatusId != "STOP" && b.Start == Store.Unix(start));

    IResult Guard(Req q, Func<IResult> ok) => CfAuthorized(q) ? ok() : CfError(401, "Unauthorized");

    IResult CfItems(Req q) => Guard(q, () =>
    {
        var items = new JsonObject();
        foreach (var i in s.CheckfrontItems)
            items[((int)i["item_id"]).ToString(Inv)] = new JsonObject
            {
                ["item_id"] = (int)i["item_id"], ["sku"] = (string)i["sku"], ["name"] = (string)i["name"],
                ["unit"] = "T", ["status"] = "A", ["len"] = 30,
            };
        return CfOk(new JsonObject { ["items"] = items });
    });

    IResult CfCalendar(Req q, Dictionary<string, string> a) => Guard(q, () =>
    {
        var item = Item(a["id"]);
        if (item == null) return CfError(404, "Item not found");
        if (!DateTime.TryParseExact(q.P("start_date"), "yyyyMMdd", Inv, DateTimeStyles.None, out var from)) from = DateTime.Today;
        if (!DateTime.TryParseExact(q.P("end_date"), "yyyyMMdd", Inv, DateTimeStyles.None, out var to)) to = from.AddDays(30);
        var cal = new JsonObject();
        for (var d = from.Date; d <= to.Date && d <= from.AddDays(366); d = d.AddDays(1))
        {
            bool free = d >= DateTime.Today && SlotsOn(d).Any(t => t > DateTime.Now && !Booked((int)item["item_id"], t));
            cal[d.ToString("yyyyMMdd", Inv)] = free ? 1 : 0;
        }
        return CfOk(new JsonObject { ["item"] = new JsonObject { ["item_id"] = (int)item["item_id"], ["cal"] = cal } });
    });

    IResult CfItem(Req q, Dictionary<string, string> a) => Guard(q, () =>
    {
        var item = Item(a["id"]);
        if (item == null) return CfError(404, "Item not found");
        int itemId = (int)item["item_id"];
        if (!DateTime.TryParseExact(q.P("start_date"), "yyyyMMdd", Inv, DateTimeStyles.None, out var day)) day = DateTime.Today;
        var o = new JsonObject { ["item_id"] = itemId, ["sku"] = (string)item["sku"], ["name"] = (string)item["name"] };
        var startTime = q.P("start_time");
        if (!string.IsNullOrEmpty(startTime))
        {
            // A rated request for one slot: give the slip that books it.
            if (!TimeSpan.TryParse(startTime, Inv, out var st)) return CfError(400, "Invalid start_time");
            var start = day.Date + st;
            bool ok = SlotsOn(day).Contains(start) && !Booked(itemId, start) && start > DateTime.Now;
            var rate = new JsonObject { ["status"] = ok ? "AVAILABLE" : "UNAVAILABLE" };
            if (ok) rate["slip"] = itemId + "." + start.ToString("yyyyMMdd.HHmm", Inv) + "." + (start + SlotLength).ToString("HHmm", Inv);
            o["rate"] = rate;
            return CfOk(new JsonObject { ["item"] = o });
        }
        var slots = new JsonArray();
        foreach (var t in SlotsOn(day))
            slots.Add(new JsonObject
            {
                ["A"] = Booked(itemId, t) || t <= DateTime.Now ? 0 : 1,
                ["start_time"] = t.ToString("HH:mm", Inv),
                ["end_time"] = (t + SlotLength).ToString("HH:mm", Inv),
                ["start_date"] = Store.Unix(t),
                ["end_date"] = Store.Unix(t + SlotLength),
            });
        o["rate"] = new JsonObject
        {
            ["status"] = "AVAILABLE",
            ["dates"] = new JsonObject { [day.ToString("yyyyMMdd", Inv)] = new JsonObject { ["timeslots"] = slots } },
        };
        return CfOk(new JsonObject { ["item"] = o });
    });

    IResult CfSession(Req q) => Guard(q, () =>
    {
        var slip = q.P("slip[]") ?? q.P("slip");
        if (string.IsNullOrEmpty(slip) || ParseSlip(slip) == null) return CfError(400, "Invalid slip");
        var id = Store.NewToken();
        s.BookingSessions[id] = slip;
        return CfOk(new JsonObject { ["booking"] = new JsonObject { ["session"] = new JsonObject { ["id"] = id, ["slip"] = slip } } });
    });

    static (int Item, DateTime Start, DateTime End)? ParseSlip(string slip)
    {
        var p = slip.Split('.');
        if (p.Length != 4 || !int.TryParse(p[0], out var item)) return null;
        if (!DateTime.TryParseExact(p[1] + p[2], "yyyyMMddHHmm", Inv, DateTimeStyles.None, out var start)) return null;
        if (!DateTime.TryParseExact(p[1] + p[3], "yyyyMMddHHmm", Inv, DateTimeStyles.None, out var end)) return null;
        return (item, start, end);
    }

    IResult CfCreate(Req q) => Guard(q, () =>
    {
        var sid = q.P("session_id");
        if (sid == null || !s.BookingSessions.TryGetValue(sid, out var slip)) return CfOk(new JsonObject { ["request"] = CfRequest("ERROR"), ["error"] = "Invalid session" });
        var p = ParseSlip(slip).Value;
        if (Booked(p.Item, p.Start)) return CfOk(new JsonObject { ["request"] = CfRequest("ERROR"), ["error"] = "booking_not_available" });
        var email = (q.P("form[customer_email]") ?? "").Trim().ToLowerInvariant();
        if (email.Length == 0) return CfOk(new JsonObject { ["request"] = CfRequest("ERROR"), ["error"] = "customer_email is required" });
        var b = new Booking
        {
            Id = s.NewBookingId(), ItemId = p.Item, Start = Store.Unix(p.Start), End = Store.Unix(p.End),
            Email = email, Name = q.P("form[customer_name]"), Phone = q.P("form[customer_phone]"),
            Language = q.P("form[customer_language]") ?? q.P("language"), Coach = q.P("form[customer_coach]"), Note = q.P("form[note]"),
        };
        b.Code = "DNA-" + (1000 + b.Id).ToString(Inv) + "-" + Store.NewToken()[..4].ToUpperInvariant();
        s.Bookings.Add(b);
        s.BookingSessions.Remove(sid);
        return CfOk(new JsonObject
        {
            ["booking"] = new JsonObject { ["booking_id"] = b.Id, ["code"] = b.Code, ["status_id"] = b.StatusId, ["status_name"] = b.StatusName },
        });
    });

    IResult CfBookingIndex(Req q) => Guard(q, () =>
    {
        var email = (q.P("customer_email") ?? "").Trim().ToLowerInvariant();
        var index = new JsonObject();
        foreach (var b in s.Bookings.Where(b => email.Length == 0 || b.Email == email).OrderByDescending(b => b.Id))
            index[b.Id.ToString(Inv)] = new JsonObject
            {
                ["booking_id"] = b.Id, ["code"] = b.Code, ["status_id"] = b.StatusId, ["status_name"] = b.StatusName,
                ["start_date"] = b.Start, ["end_date"] = b.End, ["customer_email"] = b.Email, ["customer_name"] = b.Name,
            };
        return CfOk(new JsonObject { ["booking/index"] = index });
    });

    Booking FindBooking(string id) => int.TryParse(id, out var n) ? s.Bookings.FirstOrDefault(b => b.Id == n) : null;

    IResult CfBooking(Req q, Dictionary<string, string> a) => Guard(q, () =>
    {
        var b = FindBooking(a["id"]);
        if (b == null) return CfError(404, "Booking not found");
        return CfOk(new JsonObject
        {
            ["booking"] = new JsonObject
            {
                ["booking_id"] = b.Id, ["code"] = b.Code, ["status_id"] = b.StatusId, ["status_name"] = b.StatusName,
                ["start_date"] = b.Start, ["end_date"] = b.End, ["customer_name"] = b.Name, ["customer_email"] = b.Email,
                ["customer_phone"] = b.Phone ?? "",
                ["meta"] = new JsonObject { ["customer_language"] = b.Language ?? "", ["customer_coach"] = b.Coach ?? "", ["note"] = b.Note ?? "" },
            },
        });
    });

    IResult CfNotes(Req q, Dictionary<string, string> a) => Guard(q, () =>
    {
        var b = FindBooking(a["id"]);
        if (b == null) return CfError(404, "Booking not found");
        var notes = new JsonArray();
        foreach (var n in b.Notes) notes.Add(new JsonObject { ["body"] = n });
        return CfOk(new JsonObject { ["note"] = notes });   // staff notes
    });

    IResult CfUpdate(Req q, Dictionary<string, string> a) => Guard(q, () =>
    {
        var b = FindBooking(a["id"]);
        if (b == null) return CfError(404, "Booking not found");
        var status = (q.P("status_id") ?? "").ToUpperInvariant();
        if (status == "STOP") { b.StatusId = "STOP"; b.StatusName = "Cancelled"; }
        else if (status.Length > 0) { b.StatusId = status; b.StatusName = status; }
        return CfOk(new JsonObject { ["booking"] = new JsonObject { ["booking_id"] = b.Id, ["status_id"] = b.StatusId } });
    });

    // ================= Pushy =================

    IResult PushyPush(Req q)
    {
        // Any non-empty api_key passes here, and the notification is only kept in Pushes with its
        // id and time, never sent to a device. Pushy itself checks the secret key and delivers the
        // message to the given tokens.
        if (string.IsNullOrEmpty(q.P("api_key"))) return Out.Json(new JsonObject { ["error"] = "Please provide a valid API key." }, 401);
        JsonObject body;
        try { body = JsonNode.Parse(q.BodyText).AsObject(); }
        catch { return Out.Json(new JsonObject { ["error"] = "The request body is not valid JSON." }, 400); }
        var targets = body["tokens"] as JsonArray ?? (body["to"] is JsonNode to ? new JsonArray(to.DeepClone()) : null);
        if (targets == null || targets.Count == 0) return Out.Json(new JsonObject { ["error"] = "Please provide the tokens or to parameter." }, 400);
        if (body["data"] == null) return Out.Json(new JsonObject { ["error"] = "Please provide the data parameter." }, 400);
        var id = Store.NewToken()[..24];
        body["id"] = id;
        body["time"] = Store.Now;
        s.Pushes.Add(body);
        return Out.Json(new JsonObject { ["success"] = true, ["id"] = id, ["info"] = new JsonObject { ["devices"] = targets.Count } });
    }

    // ================= the video test stream =================

    /// <summary>The developers' test stream (VideoPlayerController): a blank placeholder clip (10 s, 300 frames, no pictures).</summary>
    IResult VideoTest(Req q, Dictionary<string, string> a) =>
        a["name"].EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)
            ? Out.Bytes(File.ReadAllBytes(Path.Combine(s.DataDir, "placeholder.mp4")), "video/mp4")
            : Out.Text("not found", status: 404);

    // ================= asset bundles =================

    IResult AssetBundle(Req q, Dictionary<string, string> a)
    {
        var key = a["key"].ToLowerInvariant();
        bool known = s.AssetBundles.Any(b => string.Equals((string)b["key"], key, StringComparison.OrdinalIgnoreCase));
        if (!known) return Out.Text("not found", status: 404);
        // A placeholder body: there is no Unity here to build real bundles.
        return Out.Bytes(Encoding.ASCII.GetBytes("UnityFS placeholder asset bundle: " + key + "\n"), "application/octet-stream");
    }
}
