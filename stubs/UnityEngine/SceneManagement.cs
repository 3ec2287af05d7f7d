// Stand-in for UnityEngine.SceneManagement: scenes by build index and by path, built by the code the host
// registered for them; LoadScene and LoadSceneAsync (single and additive) complete at the start of the next
// frame (the new objects get Awake and OnEnable then, and Start before their first Update), UnloadSceneAsync,
// MoveGameObjectToScene, the active scene and the DontDestroyOnLoad scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int _nextHandle;
        public readonly int handle = ++_nextHandle;
        public string name, path;
        public int buildIndex = -1;
        public bool isLoaded, localPhysics;
        public uint networkIdentities;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }

        public string name => _data?.name;
        public string path => _data?.path;
        public int buildIndex => _data?.buildIndex ?? -1;
        public bool isLoaded => _data is not null && _data.isLoaded;
        public bool IsValid() => _data is not null && _data.isLoaded;
        public GameObject[] GetRootGameObjects() => _data is null ? new GameObject[0] : _data.roots.ToArray();
        public PhysicsScene GetPhysicsScene() => new PhysicsScene(_data is not null && _data.localPhysics ? _data : null);

        public bool Equals(Scene other) => ReferenceEquals(_data, other._data);
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => _data?.handle ?? 0;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public enum LoadSceneMode { Single, Additive }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;
    }

    public static class SceneManager
    {
        internal sealed class Registered { public int buildIndex; public string path; public Action build; }
        internal static readonly List<Registered> _registered = new List<Registered>();
        static readonly List<SceneData> _loaded = new List<SceneData>();
        static readonly List<Action> _pending = new List<Action>();
        static SceneData _active, _dontDestroy;

        internal static void Reset()
        {
            _registered.Clear(); _loaded.Clear(); _pending.Clear();
            _dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            _active = new SceneData { name = "Untitled", path = string.Empty, isLoaded = true };
            _loaded.Add(_active);
        }
        internal static SceneData ActiveSceneData => _active;

        public static int sceneCount => _loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);
        public static Scene GetActiveScene() => new Scene(_active);

        static Registered Find(string nameOrPath)
        {
            foreach (Registered r in _registered)
                if (r.path == nameOrPath || Path.GetFileNameWithoutExtension(r.path) == nameOrPath) return r;
            // Both lookups throw in this stub; Unity logs this message as an error and loads
            // nothing, and LoadSceneAsync then returns null.
            throw new ArgumentException($"Scene '{nameOrPath}' couldn't be loaded because it has not been added to the build settings.");
        }
        static Registered Find(int buildIndex)
        {
            Registered found = _registered.Find(r => r.buildIndex == buildIndex);
            return found ?? throw new ArgumentException($"Scene with build index {buildIndex} couldn't be loaded because it has not been added to the build settings.");
        }

        public static void LoadScene(int sceneBuildIndex) => Queue(Find(sceneBuildIndex), new LoadSceneParameters(), null);
        public static void LoadScene(string sceneName) => Queue(Find(sceneName), new LoadSceneParameters(), null);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters)
        {
            var op = new AsyncOperation();
            Queue(Find(sceneName), parameters, op);
            return op;
        }
        static void Queue(Registered scene, LoadSceneParameters parameters, AsyncOperation op)
        {
            if (parameters.loadSceneMode == LoadSceneMode.Single) _pending.Clear();
            _pending.Add(() => Load(scene, parameters, op));
        }
        internal static void ProcessPending()
        {
            Action[] work = _pending.ToArray();
            _pending.Clear();
            foreach (Action a in work) a();
        }

        static void Load(Registered scene, LoadSceneParameters parameters, AsyncOperation op)
        {
            if (parameters.loadSceneMode == LoadSceneMode.Single)
                foreach (SceneData old in _loaded.ToArray()) Unload(old);
            var data = new SceneData
            {
                name = Path.GetFileNameWithoutExtension(scene.path), path = scene.path, buildIndex = scene.buildIndex,
                isLoaded = true, localPhysics = parameters.localPhysicsMode == LocalPhysicsMode.Physics3D,
            };
            _loaded.Add(data);
            if (parameters.loadSceneMode == LoadSceneMode.Single) _active = data;
            SceneData saved = Engine._creationScene;
            Engine._suspendLifecycle++;
            Engine._creationScene = data;
            try { scene.build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine._creationScene = saved; Engine._suspendLifecycle--; }
            Mirror.NetworkClient.PrepareSceneObjects(data.roots);
            foreach (GameObject root in data.roots.ToArray()) Engine.ActivateTree(root);
            // as the load completes: the server spawns the scene's network objects, and the coroutines waiting on the
            // load resume, before the new objects' Start
            if (Mirror.NetworkServer.active) Mirror.NetworkServer.SpawnObjects();
            op?.Complete();
            Engine.ResumeWaitingOn(op);
        }
        static void Unload(SceneData data)
        {
            foreach (GameObject root in data.roots.ToArray()) Engine.DestroyNow(root);
            data.isLoaded = false;
            _loaded.Remove(data);
            if (_active == data) _active = _loaded.Count > 0 ? _loaded[0] : null;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            var op = new AsyncOperation();
            // This stub unloads even the only loaded scene and then leaves no active scene; Unity
            // refuses to unload the last loaded scene.
            _pending.Add(() =>
            {
                if (scene._data.isLoaded) Unload(scene._data);
                op.Complete();
            });
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // This stub silently ignores a child object or an invalid scene; Unity reports an
            // error, because it moves only root objects, and only into a loaded scene.
            if (!scene.IsValid() || go.transform.parent is not null) return;
            go._scene?.roots.Remove(go);
            scene._data.roots.Add(go);
            Engine.SetScene(go, scene._data);
        }
        internal static void MoveToDontDestroyOnLoad(GameObject go) => MoveGameObjectToScene(go, new Scene(_dontDestroy));
    }
}
