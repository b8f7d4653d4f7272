// Stand-in for the Unity engine: time, input, application, player prefs, resources, web requests and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static bool fixedPhase;
        public static float timeScale = 1f;
        public static float deltaTime { get { return (fixedPhase ? fixedDeltaTime : Engine.Step) * timeScale; } }
        public static float fixedDeltaTime { get { return Engine.Step; } }
        /// <summary>
        /// The clock moves a fixed step per frame whatever real time has passed, and timeScale
        /// scales only deltaTime. In Unity, time follows the real clock and timeScale slows
        /// Time.time as well.
        /// </summary>
        internal static void BeginFrame() { frameCount++; time += Engine.Step; }
        internal static void Reset() { time = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public class LocationService
    {
        /// <summary>Whether the user allowed location on the device (the setting LANLEVEXFIT_LOCATION=off turns it off).</summary>
        public bool isEnabledByUser = Environment.GetEnvironmentVariable("LANLEVEXFIT_LOCATION") != "off";
        public LocationServiceStatus status { get; private set; }
        /// <summary>
        /// The status goes straight to Running or Failed, with none of the Initializing phase a
        /// device goes through in Unity.
        /// </summary>
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly List<Touch> _touches = new List<Touch>();
        static Vector2 _mouseDelta;
        public static readonly LocationService location = new LocationService();
        /// <summary>
        /// A key counts as held only for the one frame it was queued, so GetKey and GetKeyDown
        /// agree. Unity's GetKey stays true for as long as the key is down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetButtonDown(string name) { return buttons.Contains(name); }
        public static bool GetButton(string name) { return buttons.Contains(name) || (name == "Fire1" && _touches.Count > 0); }
        public static float GetAxis(string name) { return name == "Mouse X" ? _mouseDelta.x : name == "Mouse Y" ? _mouseDelta.y : 0f; }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static int touchCount { get { return _touches.Count; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static bool GetMouseButton(int button) { return button == 0 && _touches.Count > 0 && _touches[0].phase != TouchPhase.Ended; }
        public static Vector3 mousePosition { get; private set; }
        internal static void SetTouch(Touch t)
        {
            _touches.Clear(); _touches.Add(t);
            mousePosition = t.position; _mouseDelta = t.deltaPosition;
        }
        internal static void EndFrame() { keys.Clear(); buttons.Clear(); _touches.Clear(); _mouseDelta = Vector2.zero; }
        internal static void Clear() { EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath { get { return Engine.DataPath; } }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get { return Engine.SceneIndex(loadedLevelName); } }
        public static readonly List<string> openedUrls = new List<string>();
        public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }
        public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.RequestLoad(name, op); return op; }
        /// <summary>
        /// The URL is only recorded in openedUrls, and nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); }
        public static void Quit() { Engine.Quit = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string _file;
        static Dictionary<string, object> Prefs
        {
            get
            {
                string file = Path.Combine(Engine.DataPath, "PlayerPrefs.json");
                if (_prefs != null && file == _file) return _prefs;
                _file = file;
                _prefs = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var p in System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                        _prefs[p.Name] = p.Value.ValueKind == System.Text.Json.JsonValueKind.String ? p.Value.GetString()
                            : p.Value.TryGetInt32(out int i) ? i : (object)(float)p.Value.GetDouble();
                return _prefs;
            }
        }
        /// <summary>
        /// Every set writes the whole JSON file at once, where Unity writes on Save or on quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        public static void Save() { File.WriteAllText(Path.Combine(Engine.DataPath, "PlayerPrefs.json"), System.Text.Json.JsonSerializer.Serialize(Prefs)); }
        internal static void Reload() { _prefs = null; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { object v; return Prefs.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Prefs.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string _root;
        static string Root
        {
            get
            {
                if (_root != null) return _root;
                _root = Path.Combine(AppContext.BaseDirectory, "Resources");
                for (string d = Directory.GetCurrentDirectory(); d != null && !Directory.Exists(_root); d = Path.GetDirectoryName(d))
                    _root = Path.Combine(d, "src", "Resources");
                return _root;
            }
        }
        static Object LoadFile(string file)
        {
            Object o;
            // A file changed on disk is read again, as the editor re-imports a changed asset.
            string key = file + "@" + File.GetLastWriteTimeUtc(file).Ticks;
            if (cache.TryGetValue(key, out o)) return o;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg")
                o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else
                o = new TextAsset(File.ReadAllText(file));
            o.name = Path.GetFileNameWithoutExtension(file);
            return cache[key] = o;
        }
        static IEnumerable<string> Files(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path)), stem = Path.GetFileName(path);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f) : Enumerable.Empty<string>();
        }
        public static Object Load(string path) { string f = Files(path).FirstOrDefault(); return f == null ? null : LoadFile(f); }
        public static T Load<T>(string path) where T : Object { return Files(path).Select(LoadFile).OfType<T>().FirstOrDefault(); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).Select(LoadFile).OfType<T>().ToArray() : new T[0];
        }
        /// <summary>
        /// This frees nothing here, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        /// <summary>
        /// Roots marked as assets are left out, where Unity's FindObjectsOfTypeAll returns assets
        /// too.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.Find(typeof(T), true).Cast<T>().ToArray(); }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Func<bool> ready;
        internal int frame;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool _done;
        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            // The request goes to the address as rewritten by Engine.WebUrl, while url keeps the
            // one given.
            string target = Engine.WebUrl(url);
            Engine.Async(() =>
            {
                byte[] data = null; string err = null;
                try
                {
                    HttpResponseMessage r = form == null ? client.GetAsync(target).Result : client.PostAsync(target, new FormUrlEncodedContent(form.fields)).Result;
                    data = r.Content.ReadAsByteArrayAsync().Result;
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { err = (e.InnerException ?? e).Message; }
                Engine.Post(() => { bytes = data ?? new byte[0]; text = Encoding.UTF8.GetString(bytes); error = err; _done = true; });
            });
        }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
        public void Dispose() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> Calls = new List<string>();
        protected readonly string className;
        /// <summary>
        /// No Java runs: construction and static calls are only recorded in Calls, and GetStatic
        /// gives a fresh object or the default value.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Calls.Add("new " + className); }
        static T Default<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T); }
        public void CallStatic(string method, params object[] args) { Calls.Add(className + "." + method); }
        public T GetStatic<T>(string field) { return Default<T>(field); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Listeners added before the object is cloned count as the scene's own (persistent) listeners:
        // a clone gets them, pointed at the clone where their target lies in the cloned hierarchy.
        internal readonly List<Delegate> listeners = new List<Delegate>();
        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in listeners)
            {
                object target;
                e.listeners.Add(d.Target != null && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
            }
            return e;
        }
        protected void Add(Delegate d) { listeners.Add(d); }
        protected void Remove(Delegate d) { listeners.Remove(d); }
        public void RemoveAllListeners() { listeners.Clear(); }
    }
    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction d in listeners.ToList()) d(); }
    }
    [Serializable] public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in listeners.ToList()) d(arg0); }
    }
}
