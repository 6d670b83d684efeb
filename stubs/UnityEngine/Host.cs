// Stand-in for Unity's engine (UnityEngine): the player loop around the scripts (Host), Time, Input, Screen, Application, Resources, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frame loop around the scripts: objects, behaviours, colliders, cameras, ticking
    /// components, coroutines and timed calls are held in static lists. Step advances input and
    /// time, then calls Start, Update, due Invokes, coroutines, Tick, LateUpdate, OnGUI,
    /// Physics.Triggers, end-of-frame coroutines and due destroys, and finally compacts the lists
    /// and switches to any pending scene. Message methods are found by reflection on the scripts'
    /// own types, cached per type, and any exceptions they throw are logged. Batch holds back Awake
    /// and OnEnable until the outermost build ends, and Reset returns all of this state to frame
    /// zero.
    /// </summary>
    internal interface ITicking
    {
        void Tick();
    }

    public static class Host
    {
        public static float FrameTime = 1f / 30f;
        public static string DataPath;
        public static TextWriter Log = Console.Out;
        public static Action<string, object[]> ExternalCall;

        internal class Timed
        {
            public Object Target;
            public string Method;
            public float Time;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<Camera> s_cameras = new List<Camera>();
        internal static readonly List<Component> s_tickers = new List<Component>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Timed> s_invokes = new List<Timed>();
        internal static readonly List<Timed> s_destroys = new List<Timed>();
        internal static readonly List<AsyncOperation> s_loading = new List<AsyncOperation>();
        internal static string s_pendingScene;
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_methods = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();
        static readonly object s_logLock = new object();
        internal static int s_batch;
        static double s_time, s_realtime;

        #region Host API
        public static void RegisterScene(string p_name, Action p_build) { s_scenes[p_name] = p_build; }
        public static void RegisterResource(string p_path, Object p_asset) { s_resources[p_path] = p_asset; }
        public static void KeyDown(KeyCode p_key) { Input.s_queuedKeys.Add(p_key); }
        public static void MouseDown(Vector3 p_screen) { Input.s_queuedMouse.Enqueue(new KeyValuePair<bool, Vector3>(true, p_screen)); }
        public static void MouseUp(Vector3 p_screen) { Input.s_queuedMouse.Enqueue(new KeyValuePair<bool, Vector3>(false, p_screen)); }
        public static IEnumerable<GameObject> SceneObjects { get { return s_objects.Where(g => !g.m_destroyed && !g.IsPrefab).ToArray(); } }

        public static GameObject MakePrefab(GameObject p_root)
        {
            p_root.transform.Detach();
            p_root.m_prefab = true;
            foreach (Transform t in p_root.GetComponentsInChildren<Transform>(true))
            {
                s_objects.Remove(t.gameObject);
                foreach (MonoBehaviour b in t.GetComponents<MonoBehaviour>())
                {
                    b.m_enableCalled = false;
                }
            }
            return p_root;
        }

        public static void Batch(Action p_build)
        {
            s_batch++;
            try
            {
                p_build();
            }
            finally
            {
                if (--s_batch == 0)
                {
                    foreach (GameObject go in s_objects.ToArray())
                    {
                        if ((object)go.transform.m_parent == null)
                        {
                            Refresh(go, true);
                        }
                    }
                }
            }
        }

        public static void LoadScene(string p_name)
        {
            Action build;
            s_pendingScene = null;
            if (!s_scenes.TryGetValue(p_name, out build))
            {
                Debug.LogError("Level '" + p_name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if ((object)go.transform.m_parent == null && !go.m_keep)
                {
                    DestroyNow(go);
                }
            }
            Compact();
            AsyncOperation[] loading = s_loading.ToArray();
            s_loading.Clear();
            Application.loadedLevelName = p_name;
            Batch(build);
            foreach (AsyncOperation op in loading)
            {
                op.m_done = true;
            }
        }

        public static void Step()
        {
            Input.NextFrame();
            Time.frameCount++;
            // deltaTime and realtimeSinceStartup advance by the fixed FrameTime in this stub,
            // unlike Unity, which measures the real time between frames.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time = (float)(s_time += Time.deltaTime);
            Time.realtimeSinceStartup = (float)(s_realtime += FrameTime);
            MonoBehaviour[] behaviours = s_behaviours.ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_enableCalled && !b.m_started && !b.m_destroyed)
                {
                    b.m_started = true;
                    Send(b, "Start");
                }
            }
            // No FixedUpdate is ever called in this stub, unlike Unity, which calls it on fixed
            // time steps.
            Run(behaviours, b => b.m_update);
            foreach (Timed i in s_invokes.ToArray())
            {
                if (i.Time <= Time.time && s_invokes.Remove(i) && !i.Target.m_destroyed)
                {
                    Send(i.Target, i.Method);
                }
            }
            RunCoroutines(false);
            foreach (Component c in s_tickers.ToArray())
            {
                if (!c.m_destroyed && ((Behaviour)c).enabled && IsLive(c.gameObject))
                {
                    ((ITicking)c).Tick();
                }
            }
            Run(s_behaviours.ToArray(), b => b.m_lateUpdate);
            Run(s_behaviours.ToArray(), b => b.m_onGUI);
            Physics.Triggers();
            RunCoroutines(true);
            foreach (Timed d in s_destroys.ToArray())
            {
                if (d.Time <= Time.time && s_destroys.Remove(d))
                {
                    DestroyNow(d.Target);
                }
            }
            Compact();
            if (s_pendingScene != null)
            {
                LoadScene(s_pendingScene);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if ((object)go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_colliders.Clear();
            s_cameras.Clear();
            s_tickers.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            s_loading.Clear();
            s_scenes.Clear();
            s_resources.Clear();
            Physics.s_contacts.Clear();
            s_pendingScene = null;
            s_batch = 0;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
            s_time = s_realtime = 0;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.s_queuedKeys.Clear();
            Input.s_queuedMouse.Clear();
            Input.s_keys.Clear();
            Input.s_button = Input.s_buttonDown = Input.s_buttonUp = false;
            Input.mousePosition = Vector3.zero;
            Screen.SetResolution(960, 600, false);
            Application.loadedLevelName = "";
            Random.s_random = new System.Random(0);
        }
        #endregion

        #region Life cycle
        internal static bool IsLive(GameObject p_go)
        {
            if (p_go.m_destroyed)
            {
                return false;
            }
            for (Transform t = p_go.transform; ; t = t.m_parent)
            {
                if (!t.m_gameObject.m_activeSelf)
                {
                    return false;
                }
                if ((object)t.m_parent == null)
                {
                    return !t.m_gameObject.m_prefab;
                }
            }
        }

        internal static Component NewComponent(GameObject p_go, Type p_type)
        {
            Component c = (Component)Object.Create(p_type);
            c.m_gameObject = p_go;
            p_go.m_components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                b.m_update = Bind(b, "Update");
                b.m_lateUpdate = Bind(b, "LateUpdate");
                b.m_onGUI = Bind(b, "OnGUI");
                s_behaviours.Add(b);
            }
            if (c is Collider)
            {
                s_colliders.Add((Collider)c);
            }
            if (c is Camera)
            {
                s_cameras.Add((Camera)c);
            }
            if (c is ITicking)
            {
                s_tickers.Add(c);
            }
            return c;
        }

        // Delivers Awake/OnEnable to objects that became active; those that stopped being lose their coroutines.
        internal static void Refresh(GameObject p_go, bool p_children)
        {
            if (s_batch > 0 || p_go.m_destroyed)
            {
                return;
            }
            foreach (Component c in p_go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_destroyed)
                {
                    continue;
                }
                if (IsLive(p_go))
                {
                    if (!b.m_awoken)
                    {
                        b.m_awoken = true;
                        Send(b, "Awake");
                    }
                    Enable(b);
                }
                else if (b.m_awoken)
                {
                    s_coroutines.ForEach(r => r.m_done |= r.m_owner == b);
                    b.m_enableCalled = false;
                }
            }
            if (p_children)
            {
                foreach (Transform t in p_go.transform.m_children.ToArray())
                {
                    Refresh(t.gameObject, true);
                }
            }
        }

        internal static void EnabledChanged(Behaviour p_behaviour)
        {
            MonoBehaviour b = p_behaviour as MonoBehaviour;
            if (b == null || !b.m_awoken || b.m_destroyed)
            {
                return;
            }
            if (b.enabled)
            {
                Enable(b);
            }
            else
            {
                b.m_enableCalled = false;
            }
        }

        static void Enable(MonoBehaviour p_behaviour)
        {
            if (p_behaviour.enabled && !p_behaviour.m_enableCalled && !p_behaviour.m_destroyed && IsLive(p_behaviour.gameObject))
            {
                p_behaviour.m_enableCalled = true;
                Send(p_behaviour, "OnEnable");
            }
        }

        internal static void DestroyNow(Object p_object)
        {
            if (p_object == null || p_object.m_dying)
            {
                return;
            }
            p_object.m_dying = true;
            GameObject go = p_object as GameObject;
            List<Component> components = new List<Component>();
            if ((object)go != null)
            {
                components.AddRange(go.GetComponentsInChildren<Component>(true));
            }
            else if (p_object is Transform)
            {
                p_object.m_dying = false;
                Debug.LogError("Can't destroy Transform component of '" + p_object.name + "'.");
                return;
            }
            else if (p_object is Component)
            {
                components.Add((Component)p_object);
            }
            // No OnDisable is sent before OnDestroy in this stub, unlike Unity, which disables
            // active behaviours before destroying them.
            foreach (Component c in components)
            {
                if (c is MonoBehaviour && ((MonoBehaviour)c).m_awoken)
                {
                    Send(c, "OnDestroy");
                }
            }
            foreach (Component c in components)
            {
                c.m_destroyed = true;
                c.gameObject.m_destroyed |= (object)go != null;
            }
            if ((object)go != null)
            {
                go.transform.Detach();
            }
            else if (p_object is Component)
            {
                ((Component)p_object).gameObject.m_components.Remove((Component)p_object);
            }
            p_object.m_destroyed = true;
        }

        static void Compact()
        {
            s_objects.RemoveAll(o => o.m_destroyed);
            s_behaviours.RemoveAll(o => o.m_destroyed);
            s_colliders.RemoveAll(o => o.m_destroyed);
            s_cameras.RemoveAll(o => o.m_destroyed);
            s_tickers.RemoveAll(o => o.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done || c.m_owner.m_destroyed);
            s_invokes.RemoveAll(i => i.Target.m_destroyed);
            s_destroys.RemoveAll(d => d.Target.m_destroyed);
        }

        static void Run(MonoBehaviour[] p_behaviours, Func<MonoBehaviour, Action> p_call)
        {
            foreach (MonoBehaviour b in p_behaviours)
            {
                Action call = p_call(b);
                if (call != null && b.m_enableCalled && b.m_started && !b.m_destroyed)
                {
                    try
                    {
                        call();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        static void RunCoroutines(bool p_endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && !c.m_owner.m_destroyed && c.Ready(p_endOfFrame))
                {
                    c.Resume();
                }
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }
        #endregion

        #region Messages
        static List<MethodInfo> Methods(Type p_type, string p_name)
        {
            Dictionary<string, List<MethodInfo>> byName;
            if (!s_methods.TryGetValue(p_type, out byName))
            {
                s_methods[p_type] = byName = new Dictionary<string, List<MethodInfo>>();
                for (Type t = p_type; t != null && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        List<MethodInfo> list;
                        if (m.GetParameters().Length > 1 || m.IsGenericMethodDefinition)
                        {
                            continue;
                        }
                        if (!byName.TryGetValue(m.Name, out list))
                        {
                            byName[m.Name] = list = new List<MethodInfo>();
                        }
                        list.Add(m);
                    }
                }
            }
            List<MethodInfo> found;
            byName.TryGetValue(p_name, out found);
            return found;
        }

        // The method SendMessage calls: one taking p_value if there is one, else one without parameters.
        internal static MethodInfo Pick(Type p_type, string p_name, object p_value)
        {
            List<MethodInfo> list = Methods(p_type, p_name);
            if (list == null)
            {
                return null;
            }
            foreach (MethodInfo m in list)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (p_value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(p_value)))
                {
                    return m;
                }
            }
            return list.Find(m => m.GetParameters().Length == 0) ?? list[0];
        }

        static MethodInfo Parameterless(Object p_target, string p_name)
        {
            List<MethodInfo> list = Methods(p_target.GetType(), p_name);
            return list == null ? null : list.Find(x => x.GetParameters().Length == 0);
        }

        static Action Bind(MonoBehaviour p_target, string p_name)
        {
            MethodInfo m = Parameterless(p_target, p_name);
            return m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), p_target, m);
        }

        // Calls the parameterless method; returns its result, null when missing.
        internal static object Send(Object p_target, string p_name)
        {
            MethodInfo m = Parameterless(p_target, p_name);
            return m == null ? null : Call(p_target, m, null);
        }

        internal static object Call(Object p_target, MethodInfo p_method, object[] p_args)
        {
            try
            {
                return p_method.Invoke(p_target, p_args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void Write(string p_line)
        {
            lock (s_logLock)
            {
                (Log ?? Console.Out).WriteLine(p_line);
            }
        }
        #endregion
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_queuedKeys = new HashSet<KeyCode>(), s_keys = new HashSet<KeyCode>();
        internal static readonly Queue<KeyValuePair<bool, Vector3>> s_queuedMouse = new Queue<KeyValuePair<bool, Vector3>>();
        internal static bool s_button, s_buttonDown, s_buttonUp;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode p_key) { return s_keys.Contains(p_key); }
        /// <summary>
        /// Only button 0 can ever read as pressed in this stub, unlike Unity, which also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int p_button) { return p_button == 0 && s_button; }
        public static bool GetMouseButtonDown(int p_button) { return p_button == 0 && s_buttonDown; }
        public static bool GetMouseButtonUp(int p_button) { return p_button == 0 && s_buttonUp; }

        // Keys typed since the last frame are down during this one; one mouse press or release per frame.
        internal static void NextFrame()
        {
            s_keys.Clear();
            s_keys.UnionWith(s_queuedKeys);
            s_queuedKeys.Clear();
            s_buttonDown = s_buttonUp = false;
            if (s_queuedMouse.Count > 0)
            {
                KeyValuePair<bool, Vector3> e = s_queuedMouse.Dequeue();
                mousePosition = e.Value;
                s_button = s_buttonDown = e.Key;
                s_buttonUp = !e.Key;
            }
        }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 960;
        public static int height { get; private set; } = 600;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static void SetResolution(int p_width, int p_height, bool p_fullScreen)
        {
            width = p_width;
            height = p_height;
            fullScreen = p_fullScreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool runInBackground { get; set; }
        /// <summary>
        /// This stub always reports LinuxPlayer, unlike Unity, which reports the platform that is
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string dataPath { get { return Host.DataPath; } }

        // The scene switches at the end of the frame.
        public static void LoadLevel(string p_name)
        {
            Host.s_pendingScene = p_name;
        }

        public static AsyncOperation LoadLevelAsync(string p_name)
        {
            AsyncOperation op = new AsyncOperation();
            Host.s_loading.Add(op);
            LoadLevel(p_name);
            return op;
        }

        public static void ExternalCall(string p_function, params object[] p_args)
        {
            if (Host.ExternalCall != null)
            {
                Host.ExternalCall(p_function, p_args);
            }
        }
    }

    public static class Resources
    {
        // A registered asset, else a text file under Application.dataPath + "/Resources/" (any extension) as a TextAsset.
        public static Object Load(string p_path)
        {
            Object asset;
            if (Host.s_resources.TryGetValue(p_path, out asset) && asset != null)
            {
                return asset;
            }
            string file = Path.Combine(Path.Combine(Host.DataPath ?? "", "Resources"), p_path);
            if (!Directory.Exists(Path.GetDirectoryName(file)))
            {
                return null;
            }
            foreach (string f in Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*"))
            {
                // Any matching file becomes a TextAsset of its text in this stub, unlike Unity,
                // which loads the asset as the type its file holds.
                asset = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(p_path) };
                Host.s_resources[p_path] = asset;
                return asset;
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object p_message) { Host.Write(Text(p_message)); }
        public static void LogWarning(object p_message) { Host.Write("Warning: " + Text(p_message)); }
        public static void LogError(object p_message) { Host.Write("Error: " + Text(p_message)); }
        public static void LogException(Exception p_exception) { Host.Write("Exception: " + p_exception); }
        static string Text(object p_message) { return p_message == null ? "Null" : p_message.ToString(); }
    }
}
