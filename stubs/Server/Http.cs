// Stands in for the back-end services' HTTP plumbing: tells the services apart by the request's
// original Host header and reads the app's query, form and multipart fields.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServerStandIn;

/// <summary>One incoming request, with its fields read once.</summary>
public class Req
{
    public HttpContext Ctx;
    public string Service;      // Register, Alvedex, Skytree, Renvivel, Maker, ValidicApi, ValidicApp, CheckFront, Pushy, Assets, Local
    public string Host;         // the Host header as sent (name[:port])
    public string Method;
    public string Path;         // the path after the service's prefix, e.g. "FoodLog" or "item/11/cal"
    public string Version;      // "v1", "v2", "v1.2" or "" (maker hosts only)
    public Dictionary<string, string> Form = new(StringComparer.Ordinal);
    public List<(string Field, string FileName, string ContentType, byte[] Data)> Files = new();
    public byte[] Body = Array.Empty<byte>();

    /// <summary>A field from the form, else from the query (the first value when repeated).</summary>
    public string P(string name)
    {
        if (Form.TryGetValue(name, out var v)) return v;
        var q = Ctx.Request.Query[name];
        return q.Count > 0 ? q[0] : null;
    }

    public string BodyText => Encoding.UTF8.GetString(Body);

    /// <summary>scheme://host of the request as the app addressed it (http when a port is named).</summary>
    public string Origin => (Host.Contains(':') ? "http://" : "https://") + Host;

    public static async Task<Req> Read(HttpContext ctx)
    {
        var r = new Req { Ctx = ctx, Method = ctx.Request.Method.ToUpperInvariant() };
        r.Host = ctx.Request.Headers.Host.ToString();
        if (string.IsNullOrEmpty(r.Host)) r.Host = "localhost";
        r.Service = ServiceOf(r.Host);
        (r.Version, r.Path) = SplitPath(r.Service, ctx.Request.Path.Value ?? "/");

        ctx.Request.EnableBuffering();
        using (var ms = new MemoryStream())
        {
            await ctx.Request.Body.CopyToAsync(ms);
            r.Body = ms.ToArray();
        }
        ctx.Request.Body.Position = 0;
        if (ctx.Request.HasFormContentType)
        {
            var form = await ctx.Request.ReadFormAsync();
            foreach (var kv in form) r.Form[kv.Key] = kv.Value.Count > 0 ? kv.Value[0] : "";
            foreach (var f in form.Files)
            {
                using var ms = new MemoryStream();
                await f.CopyToAsync(ms);
                r.Files.Add((f.Name, f.FileName, f.ContentType, ms.ToArray()));
            }
        }
        return r;
    }

    /// <summary>Which service a Host header names. The app's test hosts share one name and differ by port.</summary>
    public static string ServiceOf(string hostHeader)
    {
        var host = hostHeader.ToLowerInvariant();
        string name = host, port = "";
        int colon = host.LastIndexOf(':');
        if (colon > 0 && !host.EndsWith("]")) { name = host[..colon]; port = host[(colon + 1)..]; }

        switch (name)
        {
            case "register.dnaservice.example": return "Register";
            case "svcapi.dnaservice.example": return "Alvedex";
            case "fitapp.dnaservice.example": return "Skytree";
            case "service.testing.dnaservice.example":
                return port switch { "8989" => "Register", "90" => "Alvedex", "8991" => "Skytree", _ => "Maker" };
            case "api.validic.com": return "ValidicApi";
            case "app.validic.com": return "ValidicApp";
            case "api.pushy.me": return "Pushy";
            case "assets.example":
            case "report-assets.example":
            case "videos.example": return "Assets";
            case "127.0.0.1":
            case "localhost":
            case "[::1]": return "Local";
        }
        if (name.Contains("renvivel")) return "Renvivel";
        if (name.Contains("checkfront")) return "CheckFront";
        if (name.EndsWith(".dnaservice.example")) return "Maker";
        return "Unknown";
    }

    public static bool IsMaker(string service) =>
        service is "Register" or "Alvedex" or "Skytree" or "Renvivel" or "Maker" or "Local";

    static (string, string) SplitPath(string service, string path)
    {
        path = path.TrimStart('/');
        if (IsMaker(service))
        {
            // Register/Alvedex: /v1/X or /v2/X; Skytree: /index.php/api/v1.2/X; Renvivel: any of these, or /X.
            var m = System.Text.RegularExpressions.Regex.Match(path, @"^(?:index\.php/)?(?:api/)?(v[0-9.]+)/(.*)$");
            if (m.Success) return (m.Groups[1].Value, m.Groups[2].Value);
            return ("", path);
        }
        if (service == "ValidicApi" && path.StartsWith("v1/")) return ("v1", path[3..]);
        if (service == "CheckFront")
        {
            var m = System.Text.RegularExpressions.Regex.Match(path, @"^api/([0-9.]+)/(.*)$");
            if (m.Success) return (m.Groups[1].Value, m.Groups[2].Value);
        }
        return ("", path);
    }
}

public static class Out
{
    public static readonly JsonSerializerOptions Options = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        WriteIndented = false,
    };

    public static IResult Json(JsonNode node, int status = 200) =>
        Results.Text(node?.ToJsonString(Options) ?? "null", "application/json; charset=utf-8", Encoding.UTF8, status);

    public static IResult RawJson(string json, int status = 200) =>
        Results.Text(json, "application/json; charset=utf-8", Encoding.UTF8, status);

    /// <summary>The maker's reply shape: BaseResponse {statusCode, statusMessage} plus any extra fields.</summary>
    public static IResult Status(int httpStatus, int statusCode, string statusMessage, JsonObject extra = null)
    {
        var o = new JsonObject { ["statusCode"] = statusCode, ["statusMessage"] = statusMessage };
        if (extra != null)
            foreach (var kv in extra.ToList()) { extra.Remove(kv.Key); o[kv.Key] = kv.Value; }
        return Json(o, httpStatus);
    }

    public static IResult Ok(JsonObject extra = null) => Status(200, 200, "success", extra);
    public static IResult Fail(int status, string messageKey) => Status(status, status, messageKey);

    public static IResult Text(string text, string type = "text/plain; charset=utf-8", int status = 200) =>
        Results.Text(text, type, Encoding.UTF8, status);

    public static IResult Bytes(byte[] data, string type) => Results.Bytes(data, type);
}
