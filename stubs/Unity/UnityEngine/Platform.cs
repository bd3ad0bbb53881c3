// Stand-in for UnityEngine's platform services: Debug, Application, PlayerPrefs (kept in a
// file under Application.persistentDataPath), Screen, Input, SystemInfo, Handheld, Resources,
// and the asset types (textures, sprites, text assets) as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

    public static class Debug
    {
        /// <summary>Whether log lines are printed to the console (the player prints them; tests may not).</summary>
        public static bool printToConsole = true;
        /// <summary>
        /// Always true here; Unity reports whether the player is a development build.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (printToConsole) Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.RaiseLog(text, Environment.StackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) => logMessageReceived?.Invoke(c, s, t);
        /// <summary>An app restart drops the handlers of the app's objects (the player's own stay).</summary>
        internal static void DropAppLogHandlers()
        {
            foreach (var d in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
                if (d.Target is Object) logMessageReceived -= (LogCallback)d;
        }

        /// <summary>
        /// Fixed to Android, and the identifier below is a fixed string; Unity reports the real
        /// platform and the player settings' values.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string version => Environment.GetEnvironmentVariable("APP_VERSION") ?? "1.0.0";
        public static string identifier => "com.alvedex.app";
        /// <summary>
        /// Starts at 30 here; Unity's default is -1, the platform's own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;

        /// <summary>The folder for PlayerPrefs and saved files: the setting UNITY_DATA_PATH, else ./playerdata.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "playerdata");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>The URLs the app asked the device to open, newest last.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("[device] open URL " + url); }
        public static bool quitRequested;
        public static void Quit() { quitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char n = s[++i];
                sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            return sb.ToString();
        }

        /// <summary>Forgets what was read, so the next access reads the file again (a new app start).</summary>
        public static void Reload() { values = null; }

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        /// <summary>
        /// Each change rewrites the whole file at once. Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        /// <summary>
        /// Any stored text that parses as an integer is returned, so SetString of "5" reads back as
        /// 5. Unity keeps each key's type and returns the default for a string key.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen at 420 dpi. SetResolution changes the sizes and ignores
        /// fullscreen.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi => 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public TouchPhase phase; public Vector2 position; }

    /// <summary>Touch and key input; the player sets it for one frame when a user taps or presses back.</summary>
    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        /// <summary>
        /// The button number is ignored: any touch that began this frame counts as a press of every
        /// button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => touches.Any(t => t.phase == TouchPhase.Began);
        /// <summary>A touch (or back key) for the next frame only.</summary>
        public static void Press(Vector2 position, KeyCode key = KeyCode.None)
        {
            if (key != KeyCode.None) keysUp.Add(key);
            else { touches.Add(new Touch { phase = TouchPhase.Began, position = position }); mousePosition = position; }
            UnityLoop.Updating += Clear;
        }
        static void Clear(float dt) { touches.Clear(); keysUp.Clear(); UnityLoop.Updating -= Clear; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Kept as a PlayerPrefs key, so DeleteAll yields a new identifier; Unity's
                // identifier comes from the device.
                if (!PlayerPrefs.HasKey("__deviceUniqueIdentifier")) PlayerPrefs.SetString("__deviceUniqueIdentifier", Guid.NewGuid().ToString("N"));
                return PlayerPrefs.GetString("__deviceUniqueIdentifier");
            }
        }
        /// <summary>
        /// Fixed values, except the processor count, which is the host's.
        /// </summary>
        public static string deviceModel => "Stand-in Android phone";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 13 / API-33";
        public static string processorType => "ARM64";
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static int systemMemorySize => 4096;
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        /// <summary>The device's full-screen player (Android): the app loses focus while the movie plays (its length read from
        /// the fetched MP4; nothing is rendered) and gets it back when the movie ends, or at once when it cannot be fetched.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("[device] full-screen movie " + path);
            Focus(false);
            System.Threading.Tasks.Task.Run(async () =>
            {
                double length = 0;
                try { Video.Mp4.Read(await Video.VideoPlayer.Fetch(path), out length, out _); }
                catch (Exception e) { UnityLoop.Post(() => Debug.Log("[device] the movie cannot be played: " + e.Message)); }
                UnityLoop.Post(() =>
                {
                    Action<float> tick = null;
                    tick = dt => { length -= dt; if (length > 0) return; UnityLoop.Updating -= tick; Focus(true); };
                    UnityLoop.Updating += tick;
                });
            });
            return true;
        }

        static void Focus(bool hasFocus)
        {
            foreach (var b in UnityLoop.behaviours.ToArray())
                if (!b.destroyed && b.isActiveAndEnabled) Lifecycle.Call(b, "OnApplicationFocus", hasFocus);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] data = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes PNG or JPEG bytes; reads the picture's size from its header.</summary>
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 24) return false;
            // Only the bytes and the header's size are kept; Unity decodes the pixels into the
            // texture.
            data = bytes;
            if (bytes[0] == 0x89 && bytes[1] == 'P')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
                return true;
            }
            if (bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                for (int i = 2; i + 9 < bytes.Length;)
                {
                    if (bytes[i] != 0xFF) { i++; continue; }
                    byte marker = bytes[i + 1];
                    int len = (bytes[i + 2] << 8) | bytes[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { height = (bytes[i + 5] << 8) | bytes[i + 6]; width = (bytes[i + 7] << 8) | bytes[i + 8]; return true; }
                    i += 2 + len;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// ReadPixels and Apply do nothing here; Unity copies screen pixels and uploads changes.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void SetPixels32(Color32[] colors) { var p = WebCamTexture.PictureOf(colors); if (p != null) LoadImage(p); }
        public void Apply() { }
        /// <summary>The picture as it was loaded (a blank 1x1 PNG when nothing was).</summary>
        public byte[] EncodeToPNG() => data.Length > 0 ? data : BlankPng;
        /// <summary>
        /// Both return the loaded bytes unconverted, so EncodeToJPG can give PNG data; Unity
        /// encodes the pixels into the named format.
        /// </summary>
        public byte[] EncodeToJPG() => data.Length > 0 ? data : BlankPng;

        internal static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        /// <summary>
        /// The pivot is ignored here; Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public partial class Font : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public static class Resources
    {
        /// <summary>Reads a file from any Resources/ folder copied beside the app (src/**/Resources/ keep their
        /// relative paths in the output), as Unity merges every Resources folder: .../Resources/name.*</summary>
        public static Object Load(string path, Type type)
        {
            var file = Directory.GetDirectories(AppContext.BaseDirectory, "Resources", SearchOption.AllDirectories)
                .Select(r => Path.Combine(r, Path.GetDirectoryName(path) ?? "")).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, Path.GetFileName(path) + ".*")).FirstOrDefault();
            if (file == null) return null;
            if (typeof(TextAsset).IsAssignableFrom(type)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            var tex = new Texture2D(1, 1) { name = Path.GetFileName(path) };
            tex.LoadImage(File.ReadAllBytes(file));
            return tex;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Returns any active Camera; Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public RenderTexture targetTexture { get; set; }
    }

    public struct NetworkPlayer { public string ipAddress => "127.0.0.1"; }
    public static class Network { public static NetworkPlayer player => new NetworkPlayer(); }

    public static class WWW
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
    }
}
