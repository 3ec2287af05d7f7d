// Stand-in for Mirror's NetworkClient: the client's connection state (connecting, connected), ready state,
// message handlers and the objects it sees. In host mode these are the server's own objects; a remote client
// (over TelepathyTransport) is spawned the objects its player observes, scene objects found by sceneId in its
// loaded scenes (kept inactive until then) and others made from the registered prefab of their assetId, with
// their state, which then changes as the server sends it; RPCs run on them. While a scene the server asked
// for loads, the messages that follow wait. It pings the server every two seconds for NetworkTime.rtt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        enum ConnectState { Disconnected, Connecting, Connected }
        static ConnectState _state;
        static readonly Dictionary<ushort, Action<NetworkConnection, NetworkReader>> _handlers = new Dictionary<ushort, Action<NetworkConnection, NetworkReader>>();
        static double _lastPing;

        public static bool active => _state != ConnectState.Disconnected;
        public static bool isConnecting => _state == ConnectState.Connecting;
        public static bool isConnected => _state == ConnectState.Connected;
        public static bool ready { get; private set; }
        public static NetworkConnectionToServer connection { get; private set; }
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        internal static NetworkIdentity localPlayer;
        internal static TelepathyTransport transport;
        internal static bool isHostClient => connection is LocalConnectionToServer;
        static readonly Dictionary<Guid, GameObject> _prefabs = new Dictionary<Guid, GameObject>();
        static readonly Queue<byte[]> _held = new Queue<byte[]>();
        static bool _loadingScene;
        static List<SpawnMessage> _spawnBatch;

        // ---- connect and disconnect ----
        internal static void ConnectHost()
        {
            RegisterSystemHandlers();
            connection = new LocalConnectionToServer();
            _state = ConnectState.Connected;
        }
        internal static void Connect(string address, TelepathyTransport tcp)
        {
            RegisterSystemHandlers();
            transport = tcp;
            connection = new NetworkConnectionToServer();
            _state = ConnectState.Connecting;
            tcp.ClientConnect(address);
        }
        static void RegisterSystemHandlers()
        {
            _handlers.Clear();
            ReplaceHandler<SceneMessage>(msg => NetworkManager.singleton?.OnClientSceneMessage(msg));
            // NetworkTime.rtt is set to the last single ping sample in this stub, unlike Mirror,
            // which smooths the samples with a moving average.
            ReplaceHandler<NetworkPongMessage>(msg => NetworkTime.rtt = NetworkTime.localTime - msg.clientTime);
            ReplaceHandler<ObjectSpawnStartedMessage>(msg => _spawnBatch = new List<SpawnMessage>());
            ReplaceHandler<SpawnMessage>(msg => { if (_spawnBatch is not null) _spawnBatch.Add(msg); else Spawn(new List<SpawnMessage> { msg }); });
            ReplaceHandler<ObjectSpawnFinishedMessage>(msg => { List<SpawnMessage> batch = _spawnBatch; _spawnBatch = null; if (batch is not null) Spawn(batch); });
            ReplaceHandler<ObjectDestroyMessage>(OnObjectDestroy);
            ReplaceHandler<EntityStateMessage>(msg => { if (!isHostClient && spawned.TryGetValue(msg.netId, out NetworkIdentity identity) && identity) identity.Deserialize(new NetworkReader(msg.payload), false); });
            // No ChangeOwnerMessage or ObjectHideMessage handler is registered in this stub, so
            // those messages reach the unknown-id warning in OnData; Mirror's client handles both.
            ReplaceHandler<RpcMessage>(OnRpcMessage);
        }

        // A remote client's objects: made first (a scene object found, a prefab instantiated), then their state,
        // then the start callbacks, so that references between them resolve.
        static void Spawn(List<SpawnMessage> batch)
        {
            if (isHostClient) return;
            var made = new List<(NetworkIdentity identity, SpawnMessage msg)>();
            foreach (SpawnMessage msg in batch)
            {
                // An object that is already spawned is skipped in this stub, so its position,
                // scale and payload are not applied again; Mirror finds the existing object and
                // applies the spawn message to it.
                if (spawned.TryGetValue(msg.netId, out NetworkIdentity existing) && existing) continue;
                NetworkIdentity identity = msg.sceneId != 0 ? FindSceneObject(msg.sceneId) : Instantiate(msg);
                if (!identity) continue;
                identity.netId = msg.netId;
                identity.isRemoteOwner = msg.isOwner;
                identity.RefreshBehaviours();
                identity.transform.SetPositionAndRotation(msg.position, msg.rotation);
                identity.transform.localScale = msg.scale;
                spawned[msg.netId] = identity;
                if (msg.isLocalPlayer) localPlayer = identity;
                identity.gameObject.SetActive(true);
                made.Add((identity, msg));
            }
            foreach ((NetworkIdentity identity, SpawnMessage msg) in made)
            {
                try { identity.Deserialize(new NetworkReader(msg.payload), true); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach ((NetworkIdentity identity, SpawnMessage msg) in made)
            {
                NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
                foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartClient());
                if (msg.isOwner) foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartAuthority());
                if (msg.isLocalPlayer) foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartLocalPlayer());
            }
        }
        static NetworkIdentity FindSceneObject(ulong sceneId)
        {
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.GetComponent<NetworkIdentity>() is NetworkIdentity identity && identity.sceneId == sceneId && identity.netId == 0) return identity;
            Debug.LogWarning($"Spawn scene object not found for {sceneId:X}.");
            return null;
        }
        static NetworkIdentity Instantiate(SpawnMessage msg)
        {
            if (_prefabs.TryGetValue(msg.assetId, out GameObject prefab))
                return UnityEngine.Object.Instantiate(prefab, msg.position, msg.rotation).GetComponent<NetworkIdentity>();
            Debug.LogError($"Failed to spawn server object, did you forget to add it to the NetworkManager? assetId={msg.assetId} netId={msg.netId}");
            return null;
        }

        // Gone from the client's sight: a scene object goes inactive (it may be spawned again), another is destroyed.
        static void OnObjectDestroy(ObjectDestroyMessage msg)
        {
            if (isHostClient || !spawned.TryGetValue(msg.netId, out NetworkIdentity identity)) return;
            StopClientObject(identity);
            if (!identity) return;
            identity.netId = 0;
            if (identity.sceneId != 0) identity.gameObject.SetActive(false);
            else UnityEngine.Object.Destroy(identity.gameObject);
        }

        static void OnRpcMessage(RpcMessage msg)
        {
            if (isHostClient) return;
            if (!spawned.TryGetValue(msg.netId, out NetworkIdentity identity) || !identity || msg.componentIndex >= identity.NetworkBehaviours.Length)
            {
                Debug.LogWarning($"Spawned object not found when handling ClientRpc message [netId={msg.netId}]");
                return;
            }
            RemoteCalls.RemoteProcedureCalls.Invoke(msg.functionHash, RemoteCalls.RemoteCallType.ClientRpc, new NetworkReader(msg.payload), identity.NetworkBehaviours[msg.componentIndex], null);
        }

        // The scene objects of a scene a remote client loads stay inactive until the server spawns them.
        internal static void PrepareSceneObjects(IEnumerable<GameObject> roots)
        {
            if (!active || isHostClient || NetworkServer.active) return;
            foreach (GameObject root in roots)
                foreach (NetworkIdentity identity in root.GetComponentsInChildren<NetworkIdentity>(true))
                    if (identity.sceneId != 0) identity.gameObject.SetActive(false);
        }

        // Messages wait while a scene the server asked for loads, and are handled once it has.
        internal static void BeginSceneLoad() => _loadingScene = true;
        internal static void EndSceneLoad()
        {
            _loadingScene = false;
            while (!_loadingScene && _held.Count > 0) OnData(_held.Dequeue());
        }

        // Ends the connection and goes through the NetworkManager's stop (OnStopClient) as a disconnect does.
        public static void Disconnect()
        {
            if (!active) return;
            if (NetworkManager.singleton) NetworkManager.singleton.StopClient();
            else Shutdown();
        }

        internal static void Shutdown()
        {
            transport?.ClientDisconnect();
            foreach (NetworkIdentity identity in spawned.Values.ToArray()) StopClientObject(identity);
            spawned.Clear();
            _handlers.Clear();
            _held.Clear();
            _loadingScene = false;
            _spawnBatch = null;
            localPlayer = null;
            connection = null;
            transport = null;
            ready = false;
            NetworkTime.rtt = 0;
            _state = ConnectState.Disconnected;
        }

        internal static void Ready()
        {
            // Calling Ready twice, or with no connection, returns silently in this stub, unlike
            // Mirror, which logs an error in both cases and returns false.
            if (ready || connection is null) return;
            ready = true;
            connection.isReady = true;
            connection.Send(new ReadyMessage());
        }

        // ---- messages ----
        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            // requireAuthentication is ignored in this stub; in Mirror, a message that needs
            // authentication and arrives on an unauthenticated connection disconnects that
            // connection instead of reaching the handler.
            ushort id = NetworkMessageId<T>.Id;
            if (_handlers.ContainsKey(id)) Debug.LogWarning($"NetworkClient.RegisterHandler replacing handler for {typeof(T).FullName}, id={id}. If replacement is intentional, use ReplaceHandler instead to avoid this warning.");
            _handlers[id] = MessagePacking.Wrap<T>((conn, msg) => handler(msg));
        }
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => _handlers[NetworkMessageId<T>.Id] = MessagePacking.Wrap<T>((conn, msg) => handler(msg));

        internal static void OnData(byte[] data)
        {
            if (connection is null) return;
            if (_loadingScene)
            {
                _held.Enqueue(data);
                return;
            }
            try
            {
                var reader = new NetworkReader(data);
                ushort id = reader.ReadUShort();
                if (_handlers.TryGetValue(id, out Action<NetworkConnection, NetworkReader> handler)) handler(connection, reader);
                else Debug.LogWarning($"Unknown message id: {id}. This can happen if no handler was registered for this message.");
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- transport events (on the main thread) and the per-frame ping ----
        internal static void OnTransportConnected()
        {
            if (_state != ConnectState.Connecting) return;
            _state = ConnectState.Connected;
            _lastPing = NetworkTime.localTime;
            NetworkManager.singleton?.OnClientConnect();
        }
        internal static void OnTransportData(byte[] data) => OnData(data);
        internal static void OnTransportDisconnected() => Disconnect();

        internal static void Update()
        {
            if (!isConnected || isHostClient || NetworkTime.localTime - _lastPing < 2.0) return;
            _lastPing = NetworkTime.localTime;
            connection.Send(new NetworkPingMessage { clientTime = NetworkTime.localTime });
        }

        // ---- prefabs: what a remote client makes the server's objects from, by assetId ----
        public static void RegisterPrefab(GameObject prefab)
        {
            // A prefab with an empty assetId is still registered in this stub, unlike Mirror,
            // which logs an error and does not register it.
            if (!prefab) Debug.LogError("Could not register prefab because it was null");
            else if (!prefab.GetComponent<NetworkIdentity>()) Debug.LogError($"Could not register '{prefab.name}' since it contains no NetworkIdentity component");
            else _prefabs[prefab.GetComponent<NetworkIdentity>().assetId] = prefab;
        }
        public static void ClearSpawners() => _prefabs.Clear();

        // Stops the client's side of every object it sees; objects the server does not hold are destroyed.
        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                StopClientObject(identity);
                if (identity && !identity.isServer && identity.sceneId == 0) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            localPlayer = null;
        }

        // ---- host mode: the client's side of a server object ----
        internal static void StartHostObject(NetworkIdentity identity)
        {
            if (!identity || identity.isClient || !identity.isServer) return;
            spawned[identity.netId] = identity;
            NetworkConnectionToClient owner = identity.connectionToClient;
            if (owner is not null && owner == NetworkServer.localConnection && owner.identity == identity) localPlayer = identity;
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartClient());
            if (identity.isOwned)
                foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartAuthority());
            if (identity.isLocalPlayer)
                foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartLocalPlayer());
        }
        internal static void StopClientObject(NetworkIdentity identity)
        {
            if (!identity.isClient) return;
            foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours) NetworkServer.Call(behaviour, b => b.OnStopClient());
            spawned.Remove(identity.netId);
            if (ReferenceEquals(localPlayer, identity)) localPlayer = null;
        }
    }
}
