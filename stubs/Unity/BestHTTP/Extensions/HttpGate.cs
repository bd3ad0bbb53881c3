// Stand-in helper behind BestHTTP's connection layer (no public BestHTTP API): the one shared HttpClient that the
// BestHTTP and UniWebView stand-ins send through, with the APP_SERVER re-routing, a cookie jar and redirects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.Extensions
{
    /// <summary>One request as the stand-ins hand it to the transport.</summary>
    internal sealed class GateRequest
    {
        public string method = "GET";
        public Uri uri;
        public readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        /// <summary>Makes the body afresh for each attempt (redirects re-send it); null for none.</summary>
        public Func<HttpContent> body;
        public bool keepAlive = true;
    }

    /// <summary>The answer: status, body bytes, and the address (as the code named it) that finally answered.</summary>
    internal sealed class GateReply
    {
        public int statusCode;
        public string reason;
        public byte[] body;
        public string mediaType;
        public Uri uri;
    }

    internal static class HttpGate
    {
        const int MaxRedirects = 10;

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false,           // followed here, so each hop is re-routed too
            UseCookies = false,                  // kept here, by the address the code named
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.All,
            ConnectTimeout = TimeSpan.FromSeconds(20),
            PooledConnectionLifetime = TimeSpan.FromMinutes(2),
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        static readonly CookieContainer cookies = new CookieContainer();

        internal static void Prepare() { GC.KeepAlive(client); }

        /// <summary>
        /// The address a request really goes to: with APP_SERVER set (e.g. http://127.0.0.1:5080) its scheme, host and
        /// port replace the URL's, path and query kept; unset, the URL itself.
        /// </summary>
        internal static Uri Route(Uri uri)
        {
            var server = Environment.GetEnvironmentVariable("APP_SERVER");
            if (string.IsNullOrWhiteSpace(server)) return uri;
            var target = new Uri(server.Trim(), UriKind.Absolute);
            return new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port, UserName = "", Password = "" }.Uri;
        }

        /// <summary>The original host as a Host header carries it: host, and the port when it is not the scheme's default.</summary>
        internal static string HostHeader(Uri uri) => uri.IsDefaultPort ? uri.IdnHost : uri.IdnHost + ":" + uri.Port;

        internal static async Task<GateReply> SendAsync(GateRequest request, CancellationToken token)
        {
            var uri = request.uri;
            if (uri == null || !uri.IsAbsoluteUri || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                throw new ArgumentException("Not an http(s) address: " + uri);
            var method = new HttpMethod(request.method);
            var body = request.body;
            for (int hop = 0; ; hop++)
            {
                var target = Route(uri);
                using var message = new HttpRequestMessage(method, target);
                var content = body?.Invoke();
                message.Content = content;
                var replaced = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in request.headers)
                {
                    if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (content == null) continue;
                    if (replaced.Add(h.Key)) content.Headers.Remove(h.Key);
                    content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (target != uri && !request.headers.Any(h => string.Equals(h.Key, "Host", StringComparison.OrdinalIgnoreCase)))
                    message.Headers.Host = HostHeader(uri);
                if (!request.keepAlive) message.Headers.ConnectionClose = true;
                var cookieHeader = cookies.GetCookieHeader(uri);
                if (!string.IsNullOrEmpty(cookieHeader)) message.Headers.TryAddWithoutValidation("Cookie", cookieHeader);

                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false);
                if (response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                    foreach (var c in setCookies)
                        try { cookies.SetCookies(uri, c); } catch (CookieException) { }

                int status = (int)response.StatusCode;
                var location = response.Headers.Location;
                var next = location == null ? null : location.IsAbsoluteUri ? location : new Uri(uri, location);
                if ((status == 301 || status == 302 || status == 303 || status == 307 || status == 308) && hop < MaxRedirects
                    && next != null && (next.Scheme == Uri.UriSchemeHttp || next.Scheme == Uri.UriSchemeHttps))
                {
                    uri = next;
                    if (status == 303 || ((status == 301 || status == 302) && method != HttpMethod.Get && method != HttpMethod.Head))
                    {
                        method = HttpMethod.Get;
                        body = null;
                    }
                    continue;
                }
                return new GateReply
                {
                    statusCode = status,
                    reason = response.ReasonPhrase ?? "",
                    body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false),
                    mediaType = response.Content.Headers.ContentType?.MediaType,
                    uri = uri,
                };
            }
        }

        /// <summary>Whether a failure was the connection not being made in time.</summary>
        internal static bool IsConnectTimeout(Exception e)
        {
            for (var x = e; x != null; x = x.InnerException)
                if (x is TimeoutException || (x is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut))
                    return true;
            return false;
        }
    }
}
