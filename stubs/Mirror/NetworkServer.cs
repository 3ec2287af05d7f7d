// Stand-in for Mirror's NetworkServer: the server's connections (host connection 0, remote ones from 1),
// its message handlers, ready state, and the spawned objects. Spawning gives an object a netId and calls
// OnStartServer on its NetworkBehaviours; in host mode the local client sees the same object at once
// (OnStartClient, OnStartAuthority, OnStartLocalPlayer) when its connection is ready. A scene object (a
// NetworkIdentity made while its scene was built) is spawned when the server starts or, for a scene loaded
// later, as its load completes (or, made active later, on its Start).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public static class NetworkServer
    {
        static readonly Dictionary<ushort, Action<NetworkConnection, NetworkReader>> _handlers = new Dictionary<ushort, Action<NetworkConnection, NetworkReader>>();
        static uint _nextNetId = 1;

        public static bool active { get; private set; }
        public static bool dontListen;
        public static int maxConnections;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        internal static LocalConnectionToClient localConnection;
        internal static TelepathyTransport transport;

        // ---- start and stop ----
        internal static void Listen(int maxConns, TelepathyTransport tcp)
        {
            maxConnections = maxConns;
            transport = tcp;
            active = true;
            RegisterHandler<ReadyMessage>((conn, msg) => SetClientReady(conn), false);
            RegisterHandler<NetworkPingMessage>((conn, msg) => conn.Send(new NetworkPongMessage { clientTime = msg.clientTime, serverTime = NetworkTime.localTime }), false);
            if (dontListen) return;
            if (transport) transport.ServerStart();
            else Debug.LogWarning("NetworkServer: no TelepathyTransport on the NetworkManager, so only the host's own client can connect.");
        }

        // Scene objects already in loaded scenes are spawned when the server starts.
        internal static void SpawnObjects()
        {
            foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
                if (identity.sceneId != 0 && !identity.isServer) Spawn(identity.gameObject);
        }

        internal static void SetLocalConnection(LocalConnectionToClient conn)
        {
            localConnection = conn;
            connections[conn.connectionId] = conn;
            NetworkManager.singleton?.OnServerConnect(conn);
        }
        internal static void RemoveLocalConnection()
        {
            if (localConnection is null) return;
            LocalConnectionToClient conn = localConnection;
            localConnection = null;
            connections.Remove(conn.connectionId);
            conn.isReady = false;
            NetworkManager.singleton?.OnServerDisconnect(conn);
        }

        // Disconnects everyone, unspawns every object (destroying all but scene objects) and forgets the handlers.
        internal static void Shutdown()
        {
            transport?.ServerStop();
            foreach (NetworkConnectionToClient conn in connections.Values) conn.isReady = false;
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                Reset(identity);
                if (identity && identity.sceneId == 0) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            connections.Clear();
            _handlers.Clear();
            localConnection = null;
            transport = null;
            dontListen = false;
            active = false;
        }

        // ---- messages ----
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            ushort id = NetworkMessageId<T>.Id;
            if (_handlers.ContainsKey(id)) Debug.LogWarning($"NetworkServer.RegisterHandler replacing handler for {typeof(T).FullName}, id={id}.");
            _handlers[id] = MessagePacking.Wrap<T>((conn, msg) => handler((NetworkConnectionToClient)conn, msg));
        }
        public static void ClearHandlers() => _handlers.Clear();

        public static void SendToAll<T>(T message, int channelId = Channels.Reliable, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            if (!active)
            {
                Debug.LogWarning("Can not send using NetworkServer.SendToAll<T>(T msg) because NetworkServer is not active");
                return;
            }
            byte[] data = MessagePacking.Pack(message);
            foreach (NetworkConnectionToClient conn in connections.Values.ToArray())
                if (!sendToReadyOnly || conn.isReady) conn.SendBytes(data);
        }

        // A message from a client: its id picks the handler, which reads the rest.
        internal static void OnData(NetworkConnectionToClient conn, byte[] data)
        {
            try
            {
                var reader = new NetworkReader(data);
                ushort id = reader.ReadUShort();
                if (_handlers.TryGetValue(id, out Action<NetworkConnection, NetworkReader> handler)) handler(conn, reader);
                else Debug.LogWarning($"Unknown message id: {id} for {conn}. This can happen if no handler was registered for this message.");
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- transport events (on the main thread, from TelepathyTransport.Poll) ----
        internal static void OnTransportConnected(int connectionId, string address)
        {
            if (connections.Count >= maxConnections)
            {
                Debug.LogWarning($"Server full, kicked client {connectionId}.");
                transport.ServerDisconnect(connectionId);
                return;
            }
            var conn = new NetworkConnectionToClient(connectionId, address);
            connections[connectionId] = conn;
            NetworkManager.singleton?.OnServerConnect(conn);
        }
        internal static void OnTransportData(int connectionId, byte[] data)
        {
            if (connections.TryGetValue(connectionId, out NetworkConnectionToClient conn)) OnData(conn, data);
        }
        internal static void OnTransportDisconnected(int connectionId)
        {
            if (!connections.Remove(connectionId, out NetworkConnectionToClient conn)) return;
            conn.isReady = false;
            if (NetworkManager.singleton) NetworkManager.singleton.OnServerDisconnect(conn);
            else DestroyPlayerForConnection(conn);
        }

        // ---- ready state and players ----
        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            if (conn == localConnection && NetworkClient.isHostClient)
                foreach (NetworkIdentity identity in spawned.Values.ToArray()) NetworkClient.StartHostObject(identity);
            else SendPlayerSpawn(conn);
        }

        // A remote client is sent the spawn of its own player object (not its state), once it is ready.
        static void SendPlayerSpawn(NetworkConnectionToClient conn)
        {
            NetworkIdentity identity = conn.identity;
            if (!identity || !conn.isReady || conn.spawnSent) return;
            conn.spawnSent = true;
            Transform t = identity.transform;
            conn.Send(new SpawnMessage { netId = identity.netId, isLocalPlayer = true, isOwner = true, position = t.position, rotation = t.rotation, scale = t.localScale });
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player ? player.GetComponent<NetworkIdentity>() : null;
            if (!identity)
            {
                Debug.LogWarning($"AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to {player}");
                return false;
            }
            if (conn.identity)
            {
                Debug.Log("AddPlayer: player object already exists");
                return false;
            }
            conn.identity = identity;
            Spawn(player, conn);
            if (conn != localConnection) SendPlayerSpawn(conn);
            return true;
        }

        // The objects a connection owns (its player among them) go when it disconnects.
        internal static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.owned.ToArray())
            {
                Reset(identity);
                if (identity) UnityEngine.Object.Destroy(identity.gameObject);
            }
            conn.owned.Clear();
            conn.identity = null;
        }

        // ---- spawning ----
        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            if (!active)
            {
                Debug.LogError($"SpawnObject for {obj}, NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity identity = obj ? obj.GetComponent<NetworkIdentity>() : null;
            if (!identity)
            {
                Debug.LogError($"SpawnObject {obj} has no NetworkIdentity. Please add a NetworkIdentity to {obj}");
                return;
            }
            if (identity.isServer)
            {
                Debug.LogWarning($"{identity} with netId={identity.netId} was already spawned.");
                return;
            }
            identity.netId = _nextNetId++;
            identity.connectionToClient = ownerConnection;
            identity.RefreshBehaviours();
            ownerConnection?.owned.Add(identity);
            spawned[identity.netId] = identity;
            foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours) Call(behaviour, b => b.OnStartServer());
            if (localConnection is not null && localConnection.isReady && NetworkClient.isHostClient) NetworkClient.StartHostObject(identity);
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity && identity.isServer) Reset(identity);
        }

        // Unspawns: the host client's side stops first, then the server's; the object itself stays.
        internal static void Reset(NetworkIdentity identity)
        {
            if (!identity.isServer) return;
            NetworkClient.StopHostObject(identity);
            foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours) Call(behaviour, b => b.OnStopServer());
            spawned.Remove(identity.netId);
            NetworkConnectionToClient owner = identity.connectionToClient;
            if (owner is not null)
            {
                owner.owned.Remove(identity);
                if (owner.spawnSent && owner.identity == identity && connections.ContainsKey(owner.connectionId)) owner.Send(new ObjectDestroyMessage { netId = identity.netId });
                if (owner.identity == identity) { owner.identity = null; owner.spawnSent = false; }
            }
            identity.connectionToClient = null;
        }

        internal static void Call(NetworkBehaviour behaviour, Action<NetworkBehaviour> callback)
        {
            if (!behaviour) return;
            try { callback(behaviour); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
