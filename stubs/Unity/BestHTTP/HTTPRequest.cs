// Stand-in for BestHTTP's HTTPRequest and OnRequestFinishedDelegate: a real HTTP request (through the shared HttpClient,
// re-routed by APP_SERVER) whose callback runs on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Authentication;
using BestHTTP.Extensions;
using BestHTTP.Forms;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>Called on the frame loop when a request ends, however it ends; response is null unless State is Finished.</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public sealed class HTTPRequest
    {
        // BestHTTP's defaults: 20 s to connect (in the shared client), 60 s for the whole request.
        static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
        // Above this length a value makes an Automatic form multipart, as BestHTTP does.
        const int LongValueLength = 256;

        sealed class Field { public string name, text, fileName, mimeType; public byte[] data; }

        readonly OnRequestFinishedDelegate callback;
        readonly bool keepAlive;
        readonly List<Field> fields = new List<Field>();
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly object gate = new object();
        int sendCount;                      // which Send a completion belongs to; older ones are dropped
        CancellationTokenSource abort;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
            : this(uri, methodType, HTTPManager.KeepAliveDefaultValue, callback) { }

        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, isKeepAlive, callback) { }   // nothing is cached here, so every request goes out

        HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            keepAlive = isKeepAlive;
            this.callback = callback;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public object Tag { get; set; }
        /// <summary>Told how much of the body has arrived (here: once, when the whole body is in).</summary>
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public Credentials Credentials { get; set; }
        public HTTPFormUsage FormUsage { get; set; } = HTTPFormUsage.Automatic;
        /// <summary>A raw body; when set it is sent instead of the fields.</summary>
        public byte[] RawData { get; set; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        /// <summary>Why the request ended in Error (or timed out), when it did.</summary>
        public Exception Exception { get; private set; }

        public void AddField(string fieldName, string value)
            => fields.Add(new Field { name = fieldName, text = value ?? "" });

        /// <summary>A file part of the form; without a file name the field name is used, without a type application/octet-stream.</summary>
        public void AddBinaryData(string fieldName, byte[] content, string fileName = null, string mimeType = null)
            => fields.Add(new Field { name = fieldName, data = content ?? new byte[0], fileName = fileName ?? fieldName, mimeType = mimeType ?? "application/octet-stream" });

        /// <summary>Adds a value to a header (a header may carry several).</summary>
        public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        /// <summary>Sends the request (again, if it has ended before); its callback runs on the frame loop.</summary>
        public HTTPRequest Send()
        {
            int id;
            CancellationTokenSource cts;
            lock (gate)
            {
                if (State == HTTPRequestStates.Processing) return this;
                id = ++sendCount;
                abort = cts = new CancellationTokenSource();
                State = HTTPRequestStates.Processing;
                Exception = null;
            }
            GateRequest message;
            try { message = Build(); }
            catch (Exception e) { Complete(id, HTTPRequestStates.Error, null, e); return this; }
            Task.Run(() => Run(id, message, cts));
            return this;
        }

        /// <summary>Stops a request in flight; its callback then runs with State Aborted and no response.</summary>
        public void Abort()
        {
            lock (gate)
            {
                if (State != HTTPRequestStates.Processing) return;
                State = HTTPRequestStates.Aborted;
                abort?.Cancel();
            }
        }

        async Task Run(int id, GateRequest message, CancellationTokenSource aborter)
        {
            using var timeout = new CancellationTokenSource(RequestTimeout);
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(aborter.Token, timeout.Token);
            try
            {
                var reply = await HttpGate.SendAsync(message, linked.Token).ConfigureAwait(false);
                var progress = OnProgress;
                if (progress != null) UnityLoop.Post(() => progress(this, reply.body.Length, reply.body.Length));
                Complete(id, HTTPRequestStates.Finished, new HTTPResponse(reply.statusCode, reply.reason, reply.body), null);
            }
            catch (Exception e)
            {
                if (aborter.IsCancellationRequested) Complete(id, HTTPRequestStates.Aborted, null, null);
                else if (timeout.IsCancellationRequested) Complete(id, HTTPRequestStates.TimedOut, null, e);
                else if (HttpGate.IsConnectTimeout(e)) Complete(id, HTTPRequestStates.ConnectionTimedOut, null, e);
                else Complete(id, HTTPRequestStates.Error, null, e);
            }
        }

        // The outcome is applied on the frame loop, just before the callback, as BestHTTP hands it to the main thread.
        void Complete(int id, HTTPRequestStates state, HTTPResponse reply, Exception error)
        {
            UnityLoop.Post(() =>
            {
                lock (gate)
                {
                    if (id != sendCount) return;
                    State = state;
                    Exception = error;
                    abort = null;
                }
                if (callback == null) return;
                try { callback(this, reply); }
                catch (Exception e) { Debug.LogException(e); }
            });
        }

        GateRequest Build()
        {
            var message = new GateRequest
            {
                method = MethodType switch { HTTPMethods.Post => "POST", HTTPMethods.Put => "PUT", HTTPMethods.Delete => "DELETE", _ => "GET" },
                uri = Uri,
                keepAlive = keepAlive,
            };
            if (!headers.Any(h => string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)))
                message.headers.Add(new KeyValuePair<string, string>("User-Agent", "BestHTTP"));
            message.headers.AddRange(headers);
            if (Credentials != null && Credentials.type == AuthenticationTypes.Basic)
                message.headers.Add(new KeyValuePair<string, string>("Authorization",
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.userName + ":" + Credentials.password))));

            if (RawData != null)
            {
                var raw = RawData.ToArray();
                message.body = () => new ByteArrayContent(raw);
            }
            else if (fields.Count > 0)
            {
                var parts = fields.ToList();
                bool multipart = FormUsage == HTTPFormUsage.Multipart
                    || (FormUsage == HTTPFormUsage.Automatic && parts.Any(f => f.data != null || f.text.Length > LongValueLength));
                message.body = multipart ? (() => Multipart(parts)) : (Func<HttpContent>)(() => UrlEncoded(parts));
            }
            return message;
        }

        static HttpContent UrlEncoded(List<Field> parts)
        {
            // BestHTTP's url-encoded form writes only the text fields.
            var text = string.Join("&", parts.Where(f => f.data == null)
                .Select(f => Uri.EscapeDataString(f.name ?? "") + "=" + Uri.EscapeDataString(f.text)));
            var content = new ByteArrayContent(Encoding.UTF8.GetBytes(text));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return content;
        }

        static HttpContent Multipart(List<Field> parts)
        {
            var boundary = "BestHTTP_" + Guid.NewGuid().ToString("N");
            var form = new MultipartFormDataContent(boundary);
            form.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + boundary);   // unquoted, as BestHTTP writes it
            foreach (var f in parts)
            {
                HttpContent part;
                if (f.data == null) part = new StringContent(f.text, Encoding.UTF8);
                else
                {
                    part = new ByteArrayContent(f.data);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(f.mimeType);
                }
                var disposition = new ContentDispositionHeaderValue("form-data") { Name = Quote(f.name) };
                if (f.data != null) disposition.FileName = Quote(f.fileName);
                part.Headers.ContentDisposition = disposition;
                form.Add(part);
            }
            return form;
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
