// Stand-in for Mirror's NetworkManager: starts and stops the server, the client or both (host mode: a server
// plus its own client on connection 0, address "localhost"), calls the virtual callbacks the game overrides,
// and each frame, early (before Update), hands the TelepathyTransport's incoming connections and messages to
// NetworkServer and NetworkClient on the main thread; late in the frame the server broadcasts its changes.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public int maxConnections = 100;

        internal static NetworkManager singleton;
        public bool isNetworkActive => NetworkServer.active || NetworkClient.active;
        TelepathyTransport _transport;

        public virtual void Awake()
        {
            singleton = this;
            _transport = GetComponent<TelepathyTransport>();
        }

        // Early in the frame, before Update (called by the engine's frame), as Mirror handles transport events.
        internal static void NetworkEarlyUpdate()
        {
            if (!singleton) return;
            if (singleton._transport) singleton._transport.Poll();
            NetworkClient.Update();
        }

        // Late in the frame, the server sends its observers what changed.
        void LateUpdate()
        {
            if (singleton == this && NetworkServer.active) NetworkServer.Broadcast();
        }

        void OnDestroy()
        {
            if (singleton == this) singleton = null;
        }

        // For a fresh engine (EngineHost.Start): closes the sockets and forgets all network state, calling nothing.
        internal static void ResetStatics()
        {
            NetworkServer.spawned.Clear();
            NetworkClient.spawned.Clear();
            NetworkClient.Shutdown();
            NetworkServer.Shutdown();
            singleton = null;
        }

        // ---- start ----
        public void StartServer()
        {
            if (NetworkServer.active)
            {
                Debug.LogWarning("Server already started.");
                return;
            }
            SetupServer();
        }

        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active)
            {
                Debug.LogWarning("Server or Client already started.");
                return;
            }
            SetupServer();
            NetworkClient.ConnectHost();
            OnStartClient();
            NetworkServer.SetLocalConnection(new LocalConnectionToClient());
            OnClientConnect();
        }

        public void StartClient()
        {
            if (NetworkClient.active)
            {
                Debug.LogWarning("Client already started.");
                return;
            }
            if (!_transport)
            {
                Debug.LogError("NetworkManager.StartClient: no TelepathyTransport on the NetworkManager's object.");
                return;
            }
            NetworkClient.Connect(networkAddress, _transport);
            if (playerPrefab) NetworkClient.RegisterPrefab(playerPrefab);
            OnStartClient();
        }

        void SetupServer()
        {
            NetworkServer.Listen(maxConnections, _transport);
            OnStartServer();
            NetworkServer.SpawnObjects();
        }

        // ---- stop ----
        public void StopHost()
        {
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
        }

        public void StopClient()
        {
            if (!NetworkClient.active) return;
            if (NetworkClient.isHostClient) NetworkServer.RemoveLocalConnection();
            OnStopClient();
            NetworkClient.Shutdown();
        }

        // ---- the callbacks ----
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnClientConnect()
        {
            if (!NetworkClient.ready) NetworkClient.Ready();
        }

        // A scene message: a remote client loads or unloads the scene (the messages after it wait meanwhile), then is
        // ready; the host's client shares the server's scenes, so it only marks itself ready.
        internal void OnClientSceneMessage(SceneMessage msg)
        {
            if (NetworkClient.isHostClient || msg.customHandling || string.IsNullOrEmpty(msg.sceneName))
            {
                NetworkClient.Ready();
                return;
            }
            Scene loaded = FindLoadedScene(msg.sceneName);
            AsyncOperation op = null;
            switch (msg.sceneOperation)
            {
                case SceneOperation.Normal:
                    op = SceneManager.LoadSceneAsync(msg.sceneName, new LoadSceneParameters { loadSceneMode = LoadSceneMode.Single });
                    break;
                case SceneOperation.LoadAdditive:
                    if (!loaded.IsValid()) op = SceneManager.LoadSceneAsync(msg.sceneName, new LoadSceneParameters { loadSceneMode = LoadSceneMode.Additive });
                    break;
                case SceneOperation.UnloadAdditive:
                    if (loaded.IsValid()) op = SceneManager.UnloadSceneAsync(loaded);
                    break;
            }
            if (op is null) NetworkClient.Ready();
            else
            {
                NetworkClient.BeginSceneLoad();
                op.completed += _ => { NetworkClient.EndSceneLoad(); NetworkClient.Ready(); };
            }
        }
        static Scene FindLoadedScene(string nameOrPath)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.path == nameOrPath || scene.name == nameOrPath) return scene;
            }
            return default;
        }
    }
}
