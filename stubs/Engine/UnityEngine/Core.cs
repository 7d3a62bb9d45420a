// Stand-in for Unity's core value types, services, assets (blank placeholders) and attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).x * (a - b).x + (a - b).y * (a - b).y + (a - b).z * (a - b).z < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        internal Vector3 euler;
        public static Quaternion identity => new Quaternion();
        /// <summary>
        /// Keeps only Euler angles wrapped into 0 to 360, not Unity's x, y, z, w components; for
        /// example Euler(-90, 0, 450) holds (270, 0, 90).
        /// </summary>
        public static Quaternion Euler(Vector3 e) => new Quaternion { euler = new Vector3(Norm(e.x), Norm(e.y), Norm(e.z)) };
        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        public Vector3 eulerAngles { get => euler; set => euler = Euler(value).euler; }
        static float Norm(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color clear => new Color(0, 0, 0, 0);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode();
        public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Abs(float v) => Math.Abs(v);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int RoundToInt(float v) => (int)Math.Round(v, MidpointRounding.ToEven);
        public static int FloorToInt(float v) => (int)Math.Floor(v);
        public static int CeilToInt(float v) => (int)Math.Ceiling(v);
        public static float Repeat(float t, float length) => t - (float)Math.Floor(t / length) * length;
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float last;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        /// <summary>
        /// Nothing here reads timeScale, so setting it leaves deltaTime unscaled; in Unity a
        /// timeScale of 0 makes deltaTime 0.
        /// </summary>
        public static float timeScale = 1f;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static int frameCount => Runtime.FrameCount;
        /// <summary>
        /// deltaTime is the full real time since the last frame, with no cap such as Unity's
        /// maximumDeltaTime.
        /// </summary>
        internal static void Advance() { float now = realtimeSinceStartup; deltaTime = now - last; last = now; time = now; }
    }

    public static class Debug
    {
        static readonly object gate = new object();
        public static void Log(object message) { lock (gate) Console.WriteLine(message); }
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception e) => Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer }

    public static class Application
    {
        public static void Quit() { Debug.Log("Application.Quit"); Runtime.QuitRequested = true; }
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath => PlayerPrefs.Folder;
        /// <summary>
        /// Fixed values here: the network always counts as reachable over a local network, and the
        /// platform and version never change.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying => true;
        public static bool runInBackground = true;
        public static int targetFrameRate = 30;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static bool fullScreen = true;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        /// <summary>
        /// Plain fields set to 1920 by 1080 that any code may assign; Unity's Screen size is
        /// read-only and follows the real window.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Taken from GAME_DEVICE_ID when it is set and not empty, else the lowercase hex SHA-1 of
        /// the machine name, a slash and the user name, so it changes if either name does.
        /// </summary>
        public static string deviceUniqueIdentifier =>
            Environment.GetEnvironmentVariable("GAME_DEVICE_ID") is string id && id != "" ? id :
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string deviceName => Environment.MachineName;
    }

    public enum KeyCode { None, Return, KeypadEnter, Escape, Space, Tab, Backspace }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>();
        /// <summary>A key press from the player, seen by GetKeyDown during the next frame.</summary>
        public static void Press(KeyCode key) => pending.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// GetKey answers like GetKeyDown, true only in the frame after a Press, whereas Unity's
        /// GetKey stays true while a key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        internal static void EndFrame() { down.Clear(); down.UnionWith(pending); pending.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float h = 8) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

    /// <summary>Art placeholder: a sprite is only its name.</summary>
    public class Sprite : Object { public Texture2D texture; }
    public class AudioClip : Object { public float length = 1f; }

    /// <summary>A texture that really holds its pixels (the barcode is drawn into one).</summary>
    public class Texture2D : Object
    {
        public int width, height;
        public Color[] pixels;
        public FilterMode filterMode;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; name = "Texture2D"; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// Does nothing; GetPixel reads the array directly, whereas Unity needs Apply before
        /// changed pixels reach the GPU copy.
        /// </summary>
        public void Apply() { }
    }
    public enum TextureFormat { RGBA32, RGB24, ARGB32 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    /// <summary>Keeps the parameters the scripts set; there is no animation.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;
        public void SetFloat(string n, float v) => parameters[n] = v;
        /// <summary>
        /// A trigger stays true until it is set otherwise; Unity resets a trigger once a transition
        /// uses it.
        /// </summary>
        public void SetTrigger(string n) => parameters[n] = true;
        /// <summary>
        /// The state name is kept under the key "state", in the same map as the parameters.
        /// </summary>
        public void Play(string state) => parameters["state"] = state;
    }

    /// <summary>Prints what it would play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake, mute;
        public float volume = 1f;
        /// <summary>
        /// Stays true after Play until Stop or Pause; Unity's isPlaying turns false when the clip
        /// ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Debug.Log("[sound] play " + (clip != null ? clip.name : "(none)") + (loop ? " (loop)" : "")); }
        public void PlayOneShot(AudioClip c) => Debug.Log("[sound] play " + (c != null ? c.name : "(none)"));
        public void Stop() { if (isPlaying) Debug.Log("[sound] stop " + (clip != null ? clip.name : "(none)")); isPlaying = false; }
        public void Pause() => isPlaying = false;
    }

    public struct Keyframe { public float time, value; public Keyframe(float t, float v) { time = t; value = v; } }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>
        /// Joins keys by straight lines and returns t itself when there are no keys; Unity's curves
        /// follow each key's tangents.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return t;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) { var a = keys[i - 1]; var b = keys[i]; return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time); }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>Saved as one JSON file in the data folder (setting GAME_DATA_DIR).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        static string FilePath => Path.Combine(Folder, "prefs.json");
        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(FilePath) ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return data;
            }
        }
        /// <summary>Forgets what was read, so the next call reads the file again (as a new start of the player does).</summary>
        public static void Reload() => data = null;
        public static void Save() => File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Data, Newtonsoft.Json.Formatting.Indented));
        /// <summary>
        /// Every set or delete writes the whole file at once; Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) => Data.TryGetValue(key, out var v) ? v : def;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        /// <summary>
        /// All values share one string map, so GetInt reads "12" stored by SetString as 12, while
        /// Unity keeps each type apart.
        /// </summary>
        public static int GetInt(string key, int def = 0) => Data.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : def;
        public static void SetFloat(string key, float value) => SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float def = 0) => Data.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : def;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
    }

    /// <summary>Unity's JSON rules (public and [SerializeField] fields, no properties) over Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type t) =>
                Serialization.Fields(t).Cast<System.Reflection.MemberInfo>().ToList();
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo m, Newtonsoft.Json.MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Include,
            ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace,
        };
        public static T FromJson<T>(string json)
        {
            var o = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
            Serialization.EmptyStrings(o);
            return o;
        }
        /// <summary>
        /// Dictionaries are written and read here through Newtonsoft.Json, whereas Unity's
        /// JsonUtility skips them.
        /// </summary>
        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings);
        public static string ToJson(object obj, bool pretty) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, pretty ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, settings);
    }

    /// <summary>Unity's rule of which fields are serialized.</summary>
    internal static class Serialization
    {
        internal static IEnumerable<System.Reflection.FieldInfo> Fields(Type t)
        {
            var seen = new HashSet<string>();
            for (var k = t; k != null && k != typeof(object) && k.Assembly != typeof(Object).Assembly; k = k.BaseType)
                foreach (var f in k.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && seen.Add(f.Name))
                        yield return f;
        }
        /// <summary>Unity reads a missing string as "" and nested serializable objects as made.</summary>
        internal static void EmptyStrings(object o, int depth = 0)
        {
            if (o == null || depth > 8) return;
            if (o is System.Collections.IEnumerable list && !(o is string)) { foreach (var e in list) EmptyStrings(e, depth + 1); return; }
            var t = o.GetType();
            if (t.IsPrimitive || t.IsEnum || !t.IsClass) return;
            foreach (var f in Fields(t))
            {
                if (f.FieldType == typeof(string)) { if (f.GetValue(o) == null) f.SetValue(o, ""); }
                else if (!f.FieldType.IsValueType) EmptyStrings(f.GetValue(o), depth + 1);
            }
        }
    }
}

namespace UnityEngine.U2D { public class SpriteAtlas : UnityEngine.Object { public UnityEngine.Sprite GetSprite(string n) => new UnityEngine.Sprite { name = n }; } }
namespace UnityEngine.Diagnostics { internal static class Placeholder { } }
