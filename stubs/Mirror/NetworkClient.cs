// Stand-in for Mirror's NetworkClient: the client's connection state (connecting, connected), ready state,
// message handlers and, in host mode, the client's side of the server's objects. A remote client (over
// TelepathyTransport) receives messages and the spawn of its own player object, nothing of the objects' state
// and no other object. It pings the server every two seconds for NetworkTime.rtt.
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
            ReplaceHandler<NetworkPongMessage>(msg => NetworkTime.rtt = NetworkTime.localTime - msg.clientTime);
            ReplaceHandler<SpawnMessage>(OnSpawnMessage);
            ReplaceHandler<ObjectDestroyMessage>(msg => { if (spawned.Remove(msg.netId, out NetworkIdentity identity) && identity) UnityEngine.Object.Destroy(identity.gameObject); });
        }

        // A remote client's own player object: made from the player prefab, where the server put it, with the
        // start callbacks of an owned local player; its state is not sent.
        static void OnSpawnMessage(SpawnMessage msg)
        {
            if (isHostClient || !NetworkManager.singleton || !NetworkManager.singleton.playerPrefab) return;
            GameObject player = UnityEngine.Object.Instantiate(NetworkManager.singleton.playerPrefab, msg.position, msg.rotation);
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            identity.netId = msg.netId;
            identity.isRemoteOwner = msg.isOwner;
            identity.RefreshBehaviours();
            spawned[msg.netId] = identity;
            if (msg.isLocalPlayer) localPlayer = identity;
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartClient());
            if (msg.isOwner) foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartAuthority());
            if (msg.isLocalPlayer) foreach (NetworkBehaviour behaviour in behaviours) NetworkServer.Call(behaviour, b => b.OnStartLocalPlayer());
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
            foreach (NetworkIdentity identity in spawned.Values.ToArray()) StopHostObject(identity);
            spawned.Clear();
            _handlers.Clear();
            localPlayer = null;
            connection = null;
            transport = null;
            ready = false;
            NetworkTime.rtt = 0;
            _state = ConnectState.Disconnected;
        }

        internal static void Ready()
        {
            if (ready || connection is null) return;
            ready = true;
            connection.isReady = true;
            connection.Send(new ReadyMessage());
        }

        // ---- messages ----
        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            ushort id = NetworkMessageId<T>.Id;
            if (_handlers.ContainsKey(id)) Debug.LogWarning($"NetworkClient.RegisterHandler replacing handler for {typeof(T).FullName}, id={id}. If replacement is intentional, use ReplaceHandler instead to avoid this warning.");
            _handlers[id] = MessagePacking.Wrap<T>((conn, msg) => handler(msg));
        }
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => _handlers[NetworkMessageId<T>.Id] = MessagePacking.Wrap<T>((conn, msg) => handler(msg));

        internal static void OnData(byte[] data)
        {
            if (connection is null) return;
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

        // ---- prefabs: only a client's own player is spawned on it (from the manager's playerPrefab), so a prefab is only checked ----
        public static void RegisterPrefab(GameObject prefab)
        {
            if (!prefab) Debug.LogError("Could not register prefab because it was null");
            else if (!prefab.GetComponent<NetworkIdentity>()) Debug.LogError($"Could not register '{prefab.name}' since it contains no NetworkIdentity component");
        }
        public static void ClearSpawners() { }

        // Stops the client's side of every object it sees; objects the server does not hold are destroyed.
        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                StopHostObject(identity);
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
        internal static void StopHostObject(NetworkIdentity identity)
        {
            if (!identity.isClient) return;
            foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours) NetworkServer.Call(behaviour, b => b.OnStopClient());
            spawned.Remove(identity.netId);
            if (ReferenceEquals(localPlayer, identity)) localPlayer = null;
        }
    }
}
