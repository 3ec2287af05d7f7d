// The host's side of the engine stand-in, used by the Launcher and the tests (never by the game): start a
// fresh engine, register scene builders and prefabs, set the keyboard, mouse and axes for the next frame,
// step frames, and run until Application.Quit.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static bool _initializedTypes;

        // A fresh engine: no objects, scenes, prefabs or input; time 0; the data and Resources folders set.
        public static void Start(string dataPath, string resourcesPath)
        {
            Mirror.NetworkManager.ResetStatics();
            Engine.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Application._quitRequested = false;
            Application.dataPath = dataPath;
            Resources._folder = resourcesPath;
            Directory.CreateDirectory(dataPath);
            if (_initializedTypes) return;
            _initializedTypes = true;
            try { Assembly.Load("Assembly-CSharp"); } catch (FileNotFoundException) { }
            RunInitializeOnLoadMethods();
        }

        // [RuntimeInitializeOnLoadMethod] methods run once a process, before the first scene, as in a Unity player.
        static void RunInitializeOnLoadMethods()
        {
            var methods = new System.Collections.Generic.List<(RuntimeInitializeLoadType type, MethodInfo method)>();
            foreach (Assembly assembly in GameAssemblies())
                foreach (Type t in assembly.GetTypes())
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a) methods.Add((a.loadType, m));
            methods.Sort((x, y) => Order(x.type).CompareTo(Order(y.type)));
            foreach (var entry in methods) entry.method.Invoke(null, null);
        }
        // The assemblies built against the engine (the game's), whose types the engine looks through.
        internal static System.Collections.Generic.IEnumerable<Assembly> GameAssemblies()
        {
            string engine = typeof(Object).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == engine)) yield return assembly;
        }
        static int Order(RuntimeInitializeLoadType type) => type == RuntimeInitializeLoadType.SubsystemRegistration ? 0 : type == RuntimeInitializeLoadType.BeforeSceneLoad ? 1 : 2;

        public static void RegisterScene(int buildIndex, string path, Action build)
            => SceneManager._registered.Add(new SceneManager.Registered { buildIndex = buildIndex, path = path, build = build });
        public static void LoadFirstScene() => SceneManager.LoadScene(0);

        // Builds a prefab: the objects made inside build belong to no scene and run no lifecycle until instantiated.
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            bool saved = Engine._buildingPrefab;
            Engine._buildingPrefab = true;
            try
            {
                GameObject prefab = build();
                Mirror.NetworkIdentity.MarkPrefab(prefab);
                return prefab;
            }
            finally { Engine._buildingPrefab = saved; }
        }
        public static void RegisterPrefab(string resourcesPath, GameObject prefab) => Resources._prefabs[resourcesPath.Trim('/')] = prefab;

        public static void SetKey(KeyCode key, bool down) => Input.Set(key, down);
        public static void SetAxis(string axisName, float value) => Input._axes[axisName] = value;
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;

        public static event Action<string, LogType> LogReceived
        {
            add => Debug._logged += value;
            remove => Debug._logged -= value;
        }
        public static bool QuitRequested => Application._quitRequested;

        public static void Step() => Engine.Frame();
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !Application._quitRequested; i++) Engine.Frame();
        }
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !Application._quitRequested; i++)
            {
                if (condition()) return true;
                Engine.Frame();
            }
            return condition();
        }

        // Runs frames at the step rate in real time until Application.Quit or the token is cancelled.
        public static void RunRealtime(CancellationToken cancel)
        {
            var clock = Stopwatch.StartNew();
            double next = 0;
            while (!Application._quitRequested && !cancel.IsCancellationRequested)
            {
                Engine.Frame();
                next += Time._step;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                else if (wait < -1) next = clock.Elapsed.TotalSeconds;
            }
        }
    }
}
