// Stand-in for the Unity engine: the player loop, scenes, messages by name, and the screen and touch panel
// (typed commands on standard input, or the same actions as calls for tests).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class Engine
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> behaviours = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly HashSet<Component> awoken = new HashSet<Component>(), live = new HashSet<Component>(), started = new HashSet<Component>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingLoad;
        static bool loading, paused;
        static int pending;
        public static bool Quit { get; internal set; }
        public static TextWriter Out = Console.Out;
        /// <summary>Script execution order, as the engine's project settings give it (lower wakes first).</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        // ---- settings ----
        static string Folder(string path) { Directory.CreateDirectory(path); return Path.GetFullPath(path); }
        public static string DataPath { get { return Folder(Environment.GetEnvironmentVariable("LANLEVEXFIT_DATA") ?? "data"); } }
        public static string ServerDataPath { get { return Folder(Environment.GetEnvironmentVariable("LANLEVEXFIT_SERVER_DATA") ?? Path.Combine(DataPath, "server")); } }
        public static string WebUrl(string url)
        {
            string web = Environment.GetEnvironmentVariable("LANLEVEXFIT_WEB");
            if (string.IsNullOrEmpty(web)) return url;
            int i = url.IndexOf("://", StringComparison.Ordinal);
            return i < 0 ? url : web.TrimEnd('/') + "/" + url.Substring(i + 3);
        }

        // ---- threads ----
        public static void Post(Action action) { posted.Enqueue(action); }
        /// <summary>Runs work off the main thread; frames keep pace with real time until it ends.</summary>
        public static void Async(Action work)
        {
            Interlocked.Increment(ref pending);
            Task.Run(() =>
            {
                try { work(); }
                catch (Exception e) { Post(() => Debug.LogException(e)); }
                finally { Interlocked.Decrement(ref pending); }
            });
        }

        // ---- objects ----
        internal static void Register(GameObject go) { gameObjects.Add(go); }
        /// <summary>Makes a root object a prefab: outside the scene, never woken or shown; Instantiate clones it into the scene.</summary>
        public static void MarkAsset(GameObject go) { go.asset = true; }
        static int Order(Component c) { int o; return ExecutionOrder.TryGetValue(c.GetType(), out o) ? o : 0; }
        internal static void Added(Component c)
        {
            if (c is MonoBehaviour)
            {
                int i = behaviours.Count, o = Order(c);
                while (i > 0 && Order(behaviours[i - 1]) > o) i--;
                behaviours.Insert(i, c);
            }
            Wake(c);
        }
        static void Wake(Component c)
        {
            if (loading || c.destroyed || !(c is MonoBehaviour)) return;
            bool active = c.gameObject.activeInHierarchy;
            if (active && awoken.Add(c)) Call(c, "Awake");
            if (c.destroyed) return;
            bool on = active && ((Behaviour)c).enabled;
            if (on && live.Add(c)) Call(c, "OnEnable");
            else if (!on && live.Remove(c)) Call(c, "OnDisable");
            if (!active) StopCoroutines((MonoBehaviour)c, x => true);
        }
        internal static void Refresh(GameObject go)
        {
            if (loading) return;
            foreach (Transform t in go.transform.Walk().ToList())
                foreach (Component c in t.gameObject.components.ToList()) Wake(c);
        }
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject go in gameObjects.ToList())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy) || go.transform.root.gameObject.asset) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }
        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is Component comp)
            {
                Gone(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            List<Transform> all = go.transform.Walk().ToList();
            foreach (Transform t in all) foreach (Component c in t.gameObject.components.ToList()) if (live.Remove(c)) Call(c, "OnDisable");
            foreach (Transform t in all) foreach (Component c in t.gameObject.components.ToList()) Gone(c);
            foreach (Transform t in all) { t.gameObject.destroyed = true; gameObjects.Remove(t.gameObject); }
            if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
        }
        static void Gone(Component c)
        {
            if (c.destroyed) return;
            if (live.Remove(c)) Call(c, "OnDisable");
            if (awoken.Remove(c)) Call(c, "OnDestroy");
            c.destroyed = true;
            behaviours.Remove(c);
            started.Remove(c);
            coroutines.RemoveAll(x => x.owner == c);
            invokes.RemoveAll(x => x.owner == c);
        }

        // ---- messages by name ----
        static MethodInfo Method(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                var found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToList();
                m = found.FirstOrDefault(x => x.GetParameters().Length == args) ?? found.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            return methods[key] = m;
        }
        internal static object Invoke(Component target, string name, object[] args)
        {
            MethodInfo m = Method(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        /// <summary>Calls a message by name as the engine does; a coroutine message is started. False when there is no such method.</summary>
        public static bool Call(Component target, string name, params object[] args)
        {
            if (target.destroyed || Method(target.GetType(), name, args.Length) == null) return false;
            var routine = Invoke(target, name, args) as IEnumerator;
            if (routine != null && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            return true;
        }
        static void Broadcast(string name, params object[] args)
        {
            foreach (Component c in behaviours.ToList()) if (live.Contains(c)) Call(c, name, args);
        }

        // ---- coroutines and invokes ----
        internal class InvokeCall { public MonoBehaviour owner; public string method; public float time, rate; }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + time, rate = rate });
        }
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { c.done = true; return c; }
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(x => x.owner == owner && which(x)).ToList()) { c.done = true; coroutines.Remove(c); }
        }
        static void Advance(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            float until = Time.time + (y is WaitForSeconds w ? w.seconds : 0);
            // Time.time is not scaled by timeScale here, so a WaitForSeconds lasts the same number
            // of frames at any time scale, unlike Unity's scaled wait.
            if (y is WaitForSeconds) c.ready = () => Time.time >= until - 0.0001f;
            else if (y is IEnumerator inner) { Coroutine child = StartCoroutine(c.owner, inner); c.ready = () => child.done; }
            else if (y is Coroutine co) c.ready = () => co.done;
            else if (y is AsyncOperation op) c.ready = () => op.isDone;
            else if (y is WWW www) c.ready = () => www.isDone;
            else if (y is CustomYieldInstruction cy) c.ready = () => !cy.keepWaiting;
            else c.ready = null;
            c.frame = Time.frameCount;
        }

        // ---- scenes ----
        public static void RegisterScene(string name, Action build) { if (!scenes.ContainsKey(name)) sceneOrder.Add(name); scenes[name] = build; }
        internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
        internal static void RequestLoad(string name, AsyncOperation op) { pendingScene = name; pendingLoad = op; }
        /// <summary>Destroys what is not kept and builds the named scene, then wakes it in script execution order.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (name == null || !scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (GameObject go in gameObjects.Where(g => g.transform._parent == null && !g.keep).ToList()) DestroyNow(go);
            Application.loadedLevelName = name;
            loading = true;
            try { build(); }
            finally { loading = false; }
            var all = gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Where(c => c is MonoBehaviour)).ToList();
            foreach (Component c in all.OrderBy(Order).ToList()) Wake(c);
        }
        /// <summary>Ends the scene, kept objects too, and clears the engine's state (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.Where(g => g.transform._parent == null).ToList()) DestroyNow(go);
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingScene = null; paused = false; Quit = false;
            while (posted.TryDequeue(out _)) { }
            Time.Reset(); Input.Clear(); PlayerPrefs.Reload();
        }

        // ---- the frame ----
        public static void Frame()
        {
            Time.BeginFrame();
            if (pending > 0) Thread.Sleep((int)(Step * 1000));
            int n = posted.Count;
            for (int i = 0; i < n && posted.TryDequeue(out Action a); i++)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            if (!paused)
            {
                foreach (Component c in behaviours.ToList()) if (live.Contains(c) && started.Add(c)) Call(c, "Start");
                Time.fixedPhase = true;
                // Exactly one FixedUpdate and one physics step run per frame, where Unity runs as
                // many as the elapsed time needs, possibly none.
                Broadcast("FixedUpdate");
                Rigidbody.Step();
                Time.fixedPhase = false;
                Broadcast("Update");
                foreach (InvokeCall i in invokes.Where(x => Time.time >= x.time - 0.0001f).ToList())
                {
                    if (i.rate < 0) invokes.Remove(i); else i.time += Math.Max(i.rate, Step);
                    if (!i.owner.destroyed) Call(i.owner, i.method);
                }
                foreach (Coroutine c in coroutines.ToList())
                    if (!c.done && c.frame < Time.frameCount && (c.ready == null || c.ready())) Advance(c);
                Broadcast("LateUpdate");
            }
            foreach (var d in destroyQueue.Where(x => Time.time >= x.Value - 0.0001f).ToList()) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            if (pendingScene != null)
            {
                string s = pendingScene; AsyncOperation op = pendingLoad; pendingScene = null;
                LoadScene(s);
                if (op != null) op.isDone = true;
            }
            Input.EndFrame();
        }
        /// <summary>Runs frames; while the app is paused (left) no frame runs and the real time passes.</summary>
        public static void Wait(float seconds)
        {
            if (paused) { Thread.Sleep(TimeSpan.FromSeconds(seconds)); return; }
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / Step)); i < n && !Quit; i++) Frame();
        }
        public static void WaitUntil(Func<bool> condition, float seconds = 10)
        {
            for (int i = 0; i < seconds / Step && !condition(); i++) Frame();
        }

        // ---- the touch panel: the typed commands as calls ----
        static IEnumerable<GameObject> Ordered()
        {
            return gameObjects.Where(g => g.transform._parent == null && g.activeInHierarchy).SelectMany(g => g.transform.Walk()).Where(t => t.gameObject.activeInHierarchy).Select(t => t.gameObject);
        }
        static string Shown(GameObject go)
        {
            var t = go.GetComponentInChildren<UI.Text>();
            return t == null ? null : t.text;
        }
        /// <summary>The last visible component of type T whose object has this name, path end or shown text.</summary>
        public static T Target<T>(string name) where T : Component
        {
            var all = Ordered().SelectMany(g => g.GetComponents<T>()).Where(c => !(c is Behaviour b) || b.enabled).ToList();
            return all.LastOrDefault(c => c.name == name)
                ?? all.LastOrDefault(c => ("/" + c.transform.Path()).EndsWith("/" + name.TrimStart('/')))
                ?? all.LastOrDefault(c => string.Equals(Shown(c.gameObject)?.Trim(), name, StringComparison.OrdinalIgnoreCase));
        }
        public static bool Click(string name)
        {
            var b = Target<UI.Button>(name);
            if (b != null) { Handle(b.Press); Frame(); return true; }
            var h = Ordered().Where(g => g.name == name || Shown(g) == name).SelectMany(g => g.GetComponents<EventSystems.IPointerClickHandler>()).LastOrDefault();
            if (h == null) return Fail("no button " + name);
            h.OnPointerClick(new EventSystems.PointerEventData(EventSystems.EventSystem.current));
            Frame();
            return true;
        }
        public static bool Type(string name, string text)
        {
            var f = Target<UI.InputField>(name);
            if (f == null) return Fail("no input field " + name);
            Handle(() => f.Enter(text)); Frame(); return true;
        }
        public static bool Toggle(string name)
        {
            var t = Target<UI.Toggle>(name);
            if (t == null) return Fail("no toggle " + name);
            Handle(t.Press); Frame(); return true;
        }
        public static bool Key(string name)
        {
            KeyCode k;
            if (Enum.TryParse(name, true, out k)) Input.keys.Add(k); else Input.buttons.Add(name);
            Frame(); return true;
        }
        public static void Touch(float x, float y) { Drag(x, y, x, y); }
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 5;
            Vector2 last = new Vector2(x1, y1);
            for (int i = 0; i <= steps + 1; i++)
            {
                float f = Math.Min(i, steps) / (float)steps;
                var p = new Vector2(x1 + (x2 - x1) * f, y1 + (y2 - y1) * f);
                TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : p == last ? TouchPhase.Stationary : TouchPhase.Moved;
                Input.SetTouch(new Touch { fingerId = 0, position = p, deltaPosition = p - last, phase = phase });
                last = p;
                Frame();
            }
        }
        // Only the phone's native plug-ins message the app: the step counter and the location service.
        static readonly string[] NativeMessages = { "AndroidStepManager ProcessStepData", "Run GetLocationData", "Run Accuracy" };
        public static bool Send(string obj, string method, string text)
        {
            if (!NativeMessages.Contains(obj + " " + method)) return Fail("no native plug-in sends " + obj + " " + method);
            GameObject go = gameObjects.LastOrDefault(g => !g.destroyed && g.name == obj);
            if (go == null) return Fail("no object " + obj);
            go.SendMessage(method, text); Frame(); return true;
        }
        public static void Pause() { Broadcast("OnApplicationPause", true); paused = true; Frame(); }
        public static void Resume() { paused = false; Broadcast("OnApplicationPause", false); Frame(); }
        // As the event system does, an exception in a control's handler is logged and the app goes on.
        static void Handle(Action press) { try { press(); } catch (Exception e) { Debug.LogException(e); } }
        static bool Fail(string why) { Out.WriteLine("? " + why); return false; }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject g in gameObjects.Where(x => x.transform._parent == null && x.activeInHierarchy).ToList()) Print(g.transform, 0, sb);
            return sb.ToString();
        }
        static bool Print(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return false;
            var mine = t.gameObject.components.Where(c => !(c is Behaviour b) || b.enabled).Select(c => c.Describe()).Where(s => !string.IsNullOrEmpty(s)).ToList();
            var sub = new StringBuilder();
            bool any = false;
            foreach (Transform c in t.children.ToList()) any |= Print(c, depth + 1, sub);
            if (mine.Count == 0 && !any) return false;
            sb.Append(new string(' ', depth * 2)).Append(t.name).Append(mine.Count > 0 ? ": " + string.Join("  ", mine) : "").Append('\n').Append(sub);
            return true;
        }

        /// <summary>Reads one typed command a line and runs it, until quit or the end of the input.</summary>
        public static void Run(TextReader input)
        {
            Frame();
            string line;
            while (!Quit && (line = input.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                string rest = line.Trim().Substring(w[0].Length).Trim();
                Func<int, float> num = i => float.Parse(w[i], CultureInfo.InvariantCulture);
                try
                {
                    switch (w[0])
                    {
                        case "click": Click(rest); break;
                        case "type": { string[] p = Split(rest); Type(p[0], p[1]); break; }
                        case "toggle": Toggle(rest); break;
                        case "key": Key(rest); break;
                        case "touch": Touch(num(1), num(2)); break;
                        case "drag": Drag(num(1), num(2), num(3), num(4)); break;
                        case "send": { string[] p = Split(rest); string[] q = Split(p[1]); Send(p[0], q[0], q[1]); break; }
                        case "pause": Pause(); break;
                        case "resume": Resume(); break;
                        case "wait": Wait(w.Length > 1 ? num(1) : 1); break;
                        case "screen": Out.Write(Screen()); Out.WriteLine("--"); break;
                        case "quit": Quit = true; break;
                        default: Fail("unknown command " + w[0]); break;
                    }
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { Fail("usage: " + line); }
            }
            // A phone app is left (paused) before it ends.
            if (!paused) Broadcast("OnApplicationPause", true);
            Broadcast("OnApplicationQuit");
        }
        // A name with spaces is written in quotes: type "User Name" text
        static string[] Split(string s)
        {
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                return new[] { s.Substring(1, end - 1), s.Substring(end + 1).Trim() };
            }
            int sp = s.IndexOf(' ');
            return sp < 0 ? new[] { s, "" } : new[] { s.Substring(0, sp), s.Substring(sp + 1) };
        }
    }
}
