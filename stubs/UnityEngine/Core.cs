// Stand-in of the Unity engine: time, input set by the host, application paths, player prefs in a
// file, the console log, resources read from src/Resources, and the yield instructions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// realtimeSinceStartup grows only by the steps the host passes to Advance, not by the wall
        /// clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        static float s_levelLoad;

        internal static void Advance(float realStep)
        {
            frameCount++;
            unscaledDeltaTime = realStep;
            deltaTime = realStep * timeScale;
            time += deltaTime;
            unscaledTime += realStep;
            realtimeSinceStartup += realStep;
        }
        internal static void LevelLoaded() { s_levelLoad = time; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        /// <summary>Host: presses or releases a key (KeyCode.Mouse0..2 are the mouse buttons).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key)) s_down.Add(key);
            if (!down && s_held.Remove(key)) s_up.Add(key);
        }
        /// <summary>Host: sets an axis such as "Mouse ScrollWheel" for the next frame.</summary>
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); s_axes.Clear(); }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axis) { return s_axes.TryGetValue(axis, out float v) ? v : 0f; }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer, WebGLPlayer }

    public static class Application
    {
        /// <summary>The project's src/ folder, which plays Unity's Assets/ folder.</summary>
        public static string dataPath = FindDataPath();
        public static string persistentDataPath = Environment.GetEnvironmentVariable("SIMULATOR_PLAYERDATA") ?? Path.Combine(Directory.GetCurrentDirectory(), ".playerdata");
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string productName = "Simulator";
        public static string version = "1.0";
        /// <summary>
        /// Always reports LinuxPlayer, whatever the machine, where Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested { get; private set; }

        static string FindDataPath()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src", "Simulator.csproj"))) return Path.Combine(d.FullName, "src");
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        /// <summary>
        /// Only records the URL and logs it, while Unity hands the URL to the system to open.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only sets quitRequested and logs, so the process keeps running, whereas a Unity player
        /// shuts down.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context object is ignored here, while Unity uses it to highlight that object in the
        /// editor when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                }
                return s_values;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
        /// <summary>Host and tests: forget the values read, so that the file is read again.</summary>
        public static void Reload() { s_values = null; }

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
        /// or application quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Resources
    {
        /// <summary>Loads src/Resources/path.*: a TextAsset from a text file, a blank placeholder for art.</summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            if (file == null) return null;
            // A plain Object request also yields a TextAsset of the raw bytes, whatever kind of
            // file matched, where Unity returns the asset as imported.
            if (type == typeof(Object) || type == typeof(TextAsset))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (type == typeof(Texture2D) || type == typeof(Texture)) { var t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(file)); t.name = Path.GetFileName(path); return t; }
            if (type == typeof(Sprite)) { var t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(file)); return Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero); }
            // Any other type gets a new default instance with only its name set and nothing read
            // from the file, unlike Unity, which loads the stored asset.
            Object o = (Object)Activator.CreateInstance(type);
            o.name = Path.GetFileName(path);
            return o;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Player.AllObjects(typeof(T), true).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Player.AllObjects(type, true).ToArray(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float m_end = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_end < 0) m_end = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_end) return true;
                m_end = -1f;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitStart;
        internal bool done;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_done;
        public bool isDone { get { return m_done; } }
        /// <summary>
        /// Progress is 0 until done and then 1, with none of the values in between that Unity
        /// reports while loading.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0f; } }
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_done = true; completed?.Invoke(this); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// These attributes discard their arguments, while Unity's keep them in public fields such as
    /// header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
