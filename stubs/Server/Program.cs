// Stands in for the app's back-end web services (the maker's Register, Alvedex, Skytree and Renvivel
// hosts, Validic, Checkfront, Pushy and the asset host), told apart by the request's original Host header.
// Run: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System.Text.Json.Nodes;
using ServerStandIn;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]) && string.IsNullOrEmpty(builder.Configuration["ASPNETCORE_URLS"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

var app = builder.Build();
var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
var server = new ServerApp(dataDir);
app.Map("/{**path}", (Func<HttpContext, Task<IResult>>)server.Handle);
app.Run();

namespace ServerStandIn
{
    /// <summary>The whole stand-in: its state and its routes. Tests may host it in-process.</summary>
    public class ServerApp
    {
        public readonly Store Store;
        readonly Router router = new();

        public ServerApp(string dataDir)
        {
            Store = new Store(dataDir);
            new MakerApi(Store).Register(router);
            new ThirdParty(Store).Register(router);
            AddLocal();
        }

        public async Task<IResult> Handle(HttpContext ctx)
        {
            var req = await Req.Read(ctx);
            IResult result;
            lock (Store.Lock) result = router.Dispatch(req);
            Console.WriteLine("[server] " + req.Method + " " + req.Host + ctx.Request.Path + " (" + req.Service + ")");
            return result;
        }

        /// <summary>Helpers for tests and people, on the stand-in's own address (Host 127.0.0.1 / localhost).</summary>
        void AddLocal()
        {
            router.Add("Local", "GET", "", q => Out.Text(router.Describe()));
            router.Add("Local", "GET", "_admin/outbox", q => Out.Json(new JsonArray(Store.Outbox.Select(m => m.DeepClone()).ToArray())));
            router.Add("Local", "GET", "_admin/pushes", q => Out.Json(new JsonArray(Store.Pushes.Select(m => m.DeepClone()).ToArray())));
            router.Add("Local", "POST", "_admin/advanceKit", q =>
            {
                // Moves an account's kit to its next lab state (Registered → SampleInLab → SampleInTransit → ReportComplete).
                string[] states = { "Registered", "SampleInLab", "SampleInTransit", "ReportComplete" };
                if (!Store.Accounts.TryGetValue(q.P("account") ?? "", out var a)) return Out.Fail(404, "accountNotFound");
                int next = a.KitStatus.Count == 0 ? 0 : a.KitStatus.Max(k => Array.IndexOf(states, k.State)) + 1;
                if (next < states.Length) a.KitStatus.Add((states[next], Store.Now));
                return Out.Ok(new JsonObject { ["state"] = a.KitStatus.Last().State });
            });
            router.Add("Local", "POST", "_admin/rateFoodLog", q =>
            {
                // A coach rates a food log: id, rate, calories, comment, coach (coachId).
                var a = Store.Accounts.Values.FirstOrDefault(x => x.FoodLogs.Any(f => f.Id.ToString() == q.P("id")));
                var log = a?.FoodLogs.First(f => f.Id.ToString() == q.P("id"));
                if (log == null) return Out.Fail(404, "foodLogNotFound");
                if (q.P("rate") != null) log.Rate = q.P("rate");
                if (int.TryParse(q.P("calories"), out var cal)) log.Calories = cal;
                if (q.P("tags") != null) log.Tags = q.P("tags").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!string.IsNullOrEmpty(q.P("comment")))
                {
                    var coach = Store.CoachById(q.P("coach") ?? a.SelectedCoach) ?? Store.Coaches[0].AsObject();
                    log.Comments.Add(((string)coach["serviceAccount"], (string)coach["name"], q.P("comment")));
                }
                log.IsClosed = true;
                log.HasUpdated = true;
                return Out.Ok();
            });
        }
    }

    /// <summary>Routes by (service, method, path pattern); {name} matches one path segment.
    /// The maker's hosts share one set of routes (their test hosts share one host name), so a maker
    /// route answers on any maker host; its service is the one the app's API.cs names for it.</summary>
    public class Router
    {
        record Route(string Service, string Method, string[] Pattern, Func<Req, Dictionary<string, string>, IResult> Handler);
        readonly List<Route> routes = new();

        public void Add(string service, string method, string pattern, Func<Req, IResult> handler) =>
            Add(service, method, pattern, (q, _) => handler(q));

        public void Add(string service, string method, string pattern, Func<Req, Dictionary<string, string>, IResult> handler) =>
            routes.Add(new Route(service, method, pattern.Split('/', StringSplitOptions.RemoveEmptyEntries), handler));

        bool ServiceMatches(string routeService, string requestService)
        {
            if (routeService == requestService) return true;
            return Req.IsMaker(routeService) && routeService != "Local" && Req.IsMaker(requestService);
        }

        public IResult Dispatch(Req q)
        {
            var segs = q.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            bool pathKnown = false;
            foreach (var r in routes)
            {
                if (!ServiceMatches(r.Service, q.Service) || r.Pattern.Length != segs.Length) continue;
                var args = new Dictionary<string, string>();
                bool ok = true;
                for (int i = 0; i < segs.Length && ok; i++)
                {
                    if (r.Pattern[i].StartsWith("{")) args[r.Pattern[i].Trim('{', '}')] = Uri.UnescapeDataString(segs[i]);
                    else ok = string.Equals(r.Pattern[i], segs[i], StringComparison.OrdinalIgnoreCase);
                }
                if (!ok) continue;
                pathKnown = true;
                if (r.Method != q.Method) continue;
                if (r.Service != q.Service && q.Service is "Register" or "Alvedex" or "Skytree" or "Renvivel")
                    Console.WriteLine("[server] note: " + q.Path + " belongs to " + r.Service + " but came to the " + q.Service + " host");
                try { return r.Handler(q, args); }
                catch (Exception e)
                {
                    Console.WriteLine("[server] error in " + q.Method + " " + q.Path + ": " + e);
                    return Out.Fail(500, "serverError");
                }
            }
            if (pathKnown) return Out.Fail(405, "methodNotAllowed");
            Console.WriteLine("[server] no route: " + q.Method + " " + q.Host + " /" + q.Path + " (" + q.Service + ")");
            return Out.Fail(404, "notFound");
        }

        public string Describe() =>
            "Server stand-in. Routes (service, method, path):\n" +
            string.Join("\n", routes.Select(r => r.Service.PadRight(11) + r.Method.PadRight(7) + string.Join("/", r.Pattern)));
    }
}
