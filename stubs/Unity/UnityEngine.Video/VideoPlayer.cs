// Stand-in for UnityEngine.Video.VideoPlayer: Prepare fetches the URL over HTTP (re-routed to APP_SERVER, as the
// BestHTTP stand-in sends) and reads an MP4's length and frame count; Play advances time with the frame loop
// until the end. Nothing is decoded or drawn.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Extensions;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted;
        public event EventHandler frameDropped;
        public event ErrorEventHandler errorReceived;
        /// <summary>As in Unity, raised only when frame-ready events are asked for, which nothing here does.</summary>
        public event FrameReadyEventHandler frameReady;

        string address = "";
        bool preparing, prepared, playWhenPrepared, ticking;
        double length;

        public VideoSource source { get; set; }
        public string url { get => address; set { address = value ?? ""; prepared = false; } }
        public bool skipOnDrop { get; set; } = true;
        public ulong frameCount { get; private set; }
        public bool isPrepared => prepared;
        public bool isPlaying { get; private set; }
        public double time { get; private set; }

        /// <summary>Fetches the video; prepareCompleted (or errorReceived) follows on the frame loop.</summary>
        public void Prepare()
        {
            if (preparing) return;
            if (prepared) { UnityLoop.Post(() => { if (this != null) prepareCompleted?.Invoke(this); }); return; }
            preparing = true;
            string target = address;
            Task.Run(async () =>
            {
                byte[] data = null; string error = null;
                try { data = await Fetch(target); }
                catch (Exception e) { error = e is AggregateException a ? a.InnerException?.Message : e.Message; }
                UnityLoop.Post(() => Prepared(target, data, error));
            });
        }

        // Over the HTTP gate the BestHTTP and UniWebView stand-ins share (APP_SERVER re-routing, redirects); files read directly.
        internal static async Task<byte[]> Fetch(string target)
        {
            if (string.IsNullOrEmpty(target)) throw new InvalidOperationException("no URL");
            if (!Uri.TryCreate(target, UriKind.Absolute, out var uri) || uri.IsFile) return File.ReadAllBytes(uri != null ? uri.LocalPath : target);
            var reply = await HttpGate.SendAsync(new GateRequest { uri = uri }, CancellationToken.None);
            if (reply.statusCode < 200 || reply.statusCode > 299) throw new InvalidOperationException("HTTP " + reply.statusCode + " " + reply.reason);
            return reply.body;
        }

        void Prepared(string target, byte[] data, string error)
        {
            preparing = false;
            if (this == null || target != address) return;
            if (data == null)
            {
                playWhenPrepared = false;
                errorReceived?.Invoke(this, "Can't play movie [" + target + "]: " + error);
                return;
            }
            Mp4.Read(data, out length, out ulong frames);
            frameCount = frames;
            prepared = true;
            prepareCompleted?.Invoke(this);
            if (playWhenPrepared) Play();
        }

        /// <summary>Plays (preparing first if need be); time advances with the loop while enabled.</summary>
        public void Play()
        {
            if (!prepared) { playWhenPrepared = true; Prepare(); return; }
            playWhenPrepared = false;
            if (length > 0 && time >= length) time = 0;
            isPlaying = true;
            if (!ticking) { ticking = true; UnityLoop.Updating += Tick; }
        }

        public void Pause()
        {
            playWhenPrepared = false;
            isPlaying = false;
        }

        void Tick(float dt)
        {
            if (this == null || !isPlaying) { UnityLoop.Updating -= Tick; ticking = false; return; }
            if (!isActiveAndEnabled) return;
            time += dt;
            if (length > 0 && time >= length) { time = length; isPlaying = false; }
        }
    }

    /// <summary>Reads an MP4's length (mvhd) and its video track's frame count (stsz); zero when it is not one.</summary>
    internal static class Mp4
    {
        internal static void Read(byte[] d, out double length, out ulong frames)
        {
            length = 0; frames = 0;
            try { Walk(d, 0, d.Length, ref length, ref frames, false); }
            catch (Exception) { }
        }

        static uint U32(byte[] d, long i) => (uint)(d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]);
        static ulong U64(byte[] d, long i) => (ulong)U32(d, i) << 32 | U32(d, i + 4);

        // Returns whether the boxes walked hold a video handler (so a track's sample count is its frame count).
        static bool Walk(byte[] d, long start, long end, ref double length, ref ulong frames, bool inVideo)
        {
            bool video = false;
            ulong samples = 0;
            for (long at = start; at + 8 <= end;)
            {
                long size = U32(d, at), head = 8;
                string type = System.Text.Encoding.ASCII.GetString(d, (int)at + 4, 4);
                if (size == 1) { size = (long)U64(d, at + 8); head = 16; }
                else if (size == 0) size = end - at;
                if (size < head || at + size > end) break;
                long body = at + head;
                switch (type)
                {
                    case "moov": case "mdia": case "minf": case "stbl":
                        video |= Walk(d, body, at + size, ref length, ref frames, inVideo || video);
                        break;
                    case "trak":
                        Walk(d, body, at + size, ref length, ref frames, false);
                        break;
                    case "mvhd":
                        bool v1 = d[body] == 1;
                        uint scale = U32(d, body + (v1 ? 20 : 12));
                        ulong duration = v1 ? U64(d, body + 24) : U32(d, body + 16);
                        if (scale > 0) length = (double)duration / scale;
                        break;
                    case "hdlr":
                        video |= System.Text.Encoding.ASCII.GetString(d, (int)body + 8, 4) == "vide";
                        break;
                    case "stsz":
                        samples = U32(d, body + 8);
                        break;
                }
                at += size;
            }
            if (samples > 0 && (video || inVideo) && frames == 0) frames = samples;
            return video;
        }
    }
}
