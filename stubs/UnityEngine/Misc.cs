// Part of the plain stand-in of the Unity engine for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; } public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, which averages recent frame times, this stub's smoothDeltaTime is the
        /// current deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; private set; } public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        /// <summary>
        /// realtimeSinceStartup sums the unscaled steps passed to Advance here, unlike Unity, which
        /// reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f; public static float fixedDeltaTime { get; set; } = 0.02f; public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Unity caps deltaTime at maximumDeltaTime, but this stub applies the full dt and never
        /// reads that property.
        /// </summary>
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            time += deltaTime; timeSinceLevelLoad += deltaTime; unscaledTime += dt;
            frameCount++;
        }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static readonly List<(string file, int size)> shots = new List<(string, int)>();
        public static bool isPlaying => true; public static bool isEditor => false; public static bool isWebPlayer => false;
        public static bool isMobilePlatform => false; public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath => Directory.GetCurrentDirectory();
        public static string dataPath => Directory.GetCurrentDirectory();
        public static string temporaryCachePath => Path.GetTempPath(); public static string unityVersion => "4.6.9f1"; public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static int loadedLevel => 0; public static string loadedLevelName => "";
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// This stub ignores the URL, unlike Unity, which opens it in the system's default handler.
        /// </summary>
        public static void OpenURL(string url) { }
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 0);
        /// <summary>
        /// Unity saves the rendered frame. Here the file is only queued, and WriteScreenshots later
        /// writes an all-black square PNG whose side equals superSize, or 1 pixel for 0.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize) => shots.Add((filename, Math.Max(1, superSize)));
        internal static void WriteScreenshots()
        {
            foreach (var (file, size) in shots)
            {
                try { File.WriteAllBytes(Path.GetFullPath(file), Png.Encode(size, size, (x, y) => Color.black)); }
                catch (Exception e) { Debug.LogException(e); }
            }
            shots.Clear();
        }
        internal static void Reset() => shots.Clear();
    }

    static class Png
    {
        static uint[] table;
        static uint Crc(byte[] d, int off, int len)
        {
            if (table == null)
            {
                table = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; table[n] = c; }
            }
            uint r = 0xFFFFFFFFu;
            for (int i = off; i < off + len; i++) r = table[(r ^ d[i]) & 0xFF] ^ (r >> 8);
            return r ^ 0xFFFFFFFFu;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 4];
            Encoding.ASCII.GetBytes(type, 0, 4, b, 0);
            data.CopyTo(b, 4);
            BE(s, (uint)data.Length); s.Write(b, 0, b.Length); BE(s, Crc(b, 0, b.Length));
        }
        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        internal static byte[] Encode(int w, int h, Func<int, int, Color> pixelTopDown)
        {
            var raw = new byte[(w * 4 + 1) * h];
            for (int y = 0, i = 0; y < h; y++)
            {
                raw[i++] = 0;
                for (int x = 0; x < w; x++) { Color32 c = pixelTopDown(x, y); raw[i++] = c.r; raw[i++] = c.g; raw[i++] = c.b; raw[i++] = c.a; }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var hdr = new MemoryStream();
            BE(hdr, (uint)w); BE(hdr, (uint)h); hdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(o, "IHDR", hdr.ToArray()); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width => 1280; public static int height => 720; public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting; public static bool fullScreen { get; set; }
        public static bool showCursor { get; set; } = true; public static bool lockCursor { get; set; }
        /// <summary>
        /// This stub ignores the call and keeps width and height fixed, unlike Unity, which changes
        /// the resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    // Every prefab made with Engine.NewPrefab is a loadable asset; the newest of a name wins.
    public static class Resources
    {
        /// <summary>
        /// Unity loads from the project's Resources folders by path. This stub matches the path
        /// against prefab names only.
        /// </summary>
        public static Object Load(string path) => Engine.all.FindLast(g => g.asset && g.objName == path);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static float GetFloat(string key, float defaultValue) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static void SetString(string key, string value) => prefs[key] = value;
        public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
        /// <summary>
        /// Values live only in this dictionary, so Save writes nothing and nothing is kept between
        /// runs, unlike Unity, which stores preferences on disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Debug
    {
        public static List<string> Logged = new List<string>();
        public static bool isDebugBuild => true;
        static void Add(string level, object message, bool print)
        {
            string m = level + ": " + (message == null ? "Null" : message.ToString());
            Logged.Add(m);
            if (print) Console.Error.WriteLine(m);
        }
        internal static void Reset() { if (Logged == null) Logged = new List<string>(); else Logged.Clear(); }
        /// <summary>
        /// Plain logs are recorded but not printed here, whereas Unity writes every log to its
        /// console.
        /// </summary>
        public static void Log(object message) => Add("Log", message, false);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Add("Warning", message, true);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Add("Error", message, true);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            Logged.Add("Exception: " + (exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message));
            Console.Error.WriteLine("Exception: " + exception);
        }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// This stub does nothing, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public static class GUI
    {
        public static string Typed;
        public static Color color { get; set; } = Color.white; public static Color backgroundColor { get; set; } = Color.white; public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true; public static bool changed { get; set; } public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        internal static void Reset() { Typed = null; color = backgroundColor = contentColor = Color.white; enabled = true; changed = false; depth = 0; matrix = Matrix4x4.identity; }
        public static string TextField(Rect position, string text) => TextField(position, text, -1);
        public static string TextField(Rect position, string text, int maxLength)
        {
            var r = text;
            if (Typed != null) { r = Typed; Typed = null; changed = true; }
            if (r != null && maxLength >= 0 && r.Length > maxLength) r = r.Substring(0, maxLength);
            return r;
        }
        public static string TextArea(Rect position, string text) => text;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
        /// <summary>
        /// Buttons here are never clicked and always return false, unlike Unity, which returns true
        /// on the frame of a click.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, Texture image) => false;
        /// <summary>
        /// The toggle never flips in this stub. It hands back the value it was given.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text) => value;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public sealed class WWW : IDisposable
    {
        public static string Proxy;
        volatile bool done;
        string err;
        byte[] data = new byte[0];
        public WWW(string url)
        {
            this.url = url;
            var proxy = Proxy;
            Task.Run(() => Fetch(url, proxy));
        }
        async Task Fetch(string u, string proxy)
        {
            try
            {
                var handler = proxy == null ? new HttpClientHandler { UseProxy = false } : new HttpClientHandler { Proxy = new WebProxy(proxy), UseProxy = true };
                using (var client = new HttpClient(handler, true) { Timeout = TimeSpan.FromSeconds(10) })
                using (var resp = await client.GetAsync(u).ConfigureAwait(false))
                {
                    data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message; }
            finally { done = true; }
        }
        public string url { get; }
        /// <summary>
        /// Unity reports fractional download progress, but this stub jumps from 0 to 1 when the
        /// fetch finishes.
        /// </summary>
        public bool isDone => done; public float progress => done ? 1f : 0f; public string error => done ? err : null;
        public byte[] bytes => done ? (byte[])data.Clone() : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(data) : "";
        /// <summary>
        /// This stub's Dispose does nothing, so an unfinished download keeps running, unlike Unity,
        /// which aborts it.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
        public string componentMenu { get; }
        public int componentOrder { get; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
