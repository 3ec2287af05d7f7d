// Stand-in for Mirror's NetworkServer: the server's connections (host connection 0, remote ones from 1),
// its message handlers, ready state, and the spawned objects. Spawning gives an object a netId and calls
// OnStartServer on its NetworkBehaviours; in host mode the local client sees the same object at once
// (OnStartClient, OnStartAuthority, OnStartLocalPlayer) when its connection is ready. A scene object (a
// NetworkIdentity made while its scene was built) is spawned when the server starts or, for a scene loaded
// later, as its load completes (or, made active later, on its Start).
// A ready remote connection with a player observes the objects in its player's scene and its own player: they
// are spawned on it with their whole state, destroyed there when they leave its sight or are unspawned, and
// each frame (Broadcast) the observers get what changed; commands from the client run on its owned objects.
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
            // The transport is typed to TelepathyTransport here, while Mirror's server sends
            // through whichever Transport is active, so this stub can use no other transport.
            transport = tcp;
            active = true;
            RegisterHandler<ReadyMessage>((conn, msg) => SetClientReady(conn), false);
            RegisterHandler<NetworkPingMessage>((conn, msg) => conn.Send(new NetworkPongMessage { clientTime = msg.clientTime, serverTime = NetworkTime.localTime }), false);
            RegisterHandler<CommandMessage>(OnCommandMessage);
            if (dontListen) return;
            if (transport) transport.ServerStart();
            else Debug.LogWarning("NetworkServer: no TelepathyTransport on the NetworkManager, so only the host's own client can connect.");
        }

        // Scene objects already in loaded scenes are spawned when the server starts.
        internal static void SpawnObjects()
        {
            // FindObjectsOfType skips inactive objects, so an inactive scene object is not spawned
            // here and waits for its own Start, whereas Mirror's SpawnObjects activates inactive
            // scene objects and spawns them as well.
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
                UnSpawnInternal(identity);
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
            // requireAuthentication is ignored in this stub, whereas Mirror wraps a handler
            // registered with it set to true so that a message from an unauthenticated connection
            // disconnects that connection.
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
            // channelId is ignored here because every send goes through SendBytes, while Mirror
            // sends on the channel given.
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
                // An unknown id or a handler that throws is only logged here, whereas Mirror
                // disconnects the connection that sent such a message.
                if (_handlers.TryGetValue(id, out Action<NetworkConnection, NetworkReader> handler)) handler(conn, reader);
                else Debug.LogWarning($"Unknown message id: {id} for {conn}. This can happen if no handler was registered for this message.");
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- transport events (on the main thread, from TelepathyTransport.Poll) ----
        internal static void OnTransportConnected(int connectionId, string address)
        {
            // Only the count is checked here, while Mirror also kicks a connection id of 0 or one
            // already in use, so such an id overwrites its entry in connections, the host's
            // included.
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
        // A remote connection sees the objects of its player's scene from the next Broadcast on.
        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            if (conn == localConnection && NetworkClient.isHostClient)
                foreach (NetworkIdentity identity in spawned.Values.ToArray()) NetworkClient.StartHostObject(identity);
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
            return true;
        }

        // The objects a connection owns (its player among them) go when it disconnects.
        internal static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.owned.ToArray())
            {
                UnSpawnInternal(identity);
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
            foreach (NetworkConnectionToClient conn in connections.Values)
                if (Sees(conn, identity)) Show(conn, identity);
            identity.ClearDirty();
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity && identity.isServer) UnSpawnInternal(identity);
        }

        // Unspawns: the host client's side stops first, then the server's; the object itself stays.
        internal static void UnSpawnInternal(NetworkIdentity identity)
        {
            if (!identity.isServer) return;
            NetworkClient.StopClientObject(identity);
            foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours) Call(behaviour, b => b.OnStopServer());
            spawned.Remove(identity.netId);
            foreach (NetworkConnectionToClient conn in connections.Values)
                if (conn.observing.Remove(identity)) conn.Send(new ObjectDestroyMessage { netId = identity.netId });
            NetworkConnectionToClient owner = identity.connectionToClient;
            if (owner is not null)
            {
                owner.owned.Remove(identity);
                if (owner.identity == identity) owner.identity = null;
            }
            identity.connectionToClient = null;
        }

        // ---- commands from a client ----
        static void OnCommandMessage(NetworkConnectionToClient conn, CommandMessage msg)
        {
            if (!spawned.TryGetValue(msg.netId, out NetworkIdentity identity) || !identity || msg.componentIndex >= identity.NetworkBehaviours.Length)
            {
                Debug.LogWarning($"Spawned object not found when handling Command message [netId={msg.netId}]");
                return;
            }
            if (RemoteCalls.RemoteProcedureCalls.RequiresAuthority(msg.functionHash) && identity.connectionToClient != conn)
            {
                Debug.LogWarning($"Command for object without authority [netId={msg.netId}]");
                return;
            }
            RemoteCalls.RemoteProcedureCalls.Invoke(msg.functionHash, RemoteCalls.RemoteCallType.Command, new NetworkReader(msg.payload), identity.NetworkBehaviours[msg.componentIndex], conn);
        }

        // ---- observers ----
        static bool Sees(NetworkConnectionToClient conn, NetworkIdentity identity)
            => conn != localConnection && conn.isReady && conn.identity && identity && identity.isServer
               && (identity == conn.identity || identity.gameObject.scene == conn.identity.gameObject.scene);

        static void Show(NetworkConnectionToClient conn, NetworkIdentity identity)
        {
            if (!conn.observing.Add(identity)) return;
            Transform t = identity.transform;
            conn.Send(new SpawnMessage
            {
                netId = identity.netId, isLocalPlayer = conn.identity == identity, isOwner = identity.connectionToClient == conn,
                sceneId = identity.sceneId, assetId = identity.assetId, position = t.position, rotation = t.rotation, scale = t.localScale,
                payload = new ArraySegment<byte>(identity.SerializeAll()),
            });
        }

        // Each frame: what changed goes to the objects' observers; each ready remote connection is spawned the objects
        // that came into its sight (with their whole state, in one batch) and loses those that left it.
        internal static void Broadcast()
        {
            var deltas = new List<(NetworkIdentity identity, byte[] delta)>();
            bool remote = connections.Values.Any(c => c != localConnection && c.isReady);
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                if (!identity) continue;
                if (!remote) identity.ClearDirty();
                else if (identity.SerializeDelta() is byte[] delta) deltas.Add((identity, delta));
            }
            foreach (NetworkConnectionToClient conn in connections.Values.ToArray())
            {
                if (conn == localConnection || !conn.isReady) continue;
                foreach (NetworkIdentity identity in conn.observing.ToArray())
                    if (!Sees(conn, identity))
                    {
                        conn.observing.Remove(identity);
                        conn.Send(new ObjectDestroyMessage { netId = identity.netId });
                    }
                var shown = new List<NetworkIdentity>();
                // Mirror with no interest management component lets every ready connection observe
                // every spawned object, but in this stub a ready remote connection with no player
                // sees nothing, and one with a player sees only that player and the objects in its
                // scene.
                foreach (NetworkIdentity identity in spawned.Values.OrderBy(i => i.netId))
                    if (!conn.observing.Contains(identity) && Sees(conn, identity)) shown.Add(identity);
                if (shown.Count > 0)
                {
                    conn.Send(new ObjectSpawnStartedMessage());
                    foreach (NetworkIdentity identity in shown) Show(conn, identity);
                    conn.Send(new ObjectSpawnFinishedMessage());
                }
                foreach ((NetworkIdentity identity, byte[] delta) in deltas)
                    if (conn.observing.Contains(identity) && !shown.Contains(identity))
                        conn.Send(new EntityStateMessage { netId = identity.netId, payload = new ArraySegment<byte>(delta) });
            }
        }

        internal static void Call(NetworkBehaviour behaviour, Action<NetworkBehaviour> callback)
        {
            if (!behaviour) return;
            try { callback(behaviour); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
