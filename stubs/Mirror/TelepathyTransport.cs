// Stand-in for Mirror's TelepathyTransport: real TCP (System.Net.Sockets) on its port. The server listens on
// all addresses (IPv4 and IPv6); a client connects by address:port. Each message crosses as a frame: a 4-byte
// big-endian length, then the payload (the message id and its fields). Sockets are read on background
// threads; their connects, messages and disconnects are queued and handed to NetworkServer/NetworkClient on
// the main thread by Poll (called early in each frame by the NetworkManager). Kicking a connection closes its
// socket.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Mirror
{
    public class TelepathyTransport : MonoBehaviour
    {
        public ushort port = 7777;

        /// <summary>
        /// Frames of up to 16 MiB are accepted here. Mirror's TelepathyTransport defaults to a 16
        /// KiB maximum message size, so larger messages that pass here would be refused there.
        /// </summary>
        const int MaxMessageSize = 16 * 1024 * 1024;
        enum EventType { Connected, Data, Disconnected }
        readonly struct Event
        {
            public readonly EventType type;
            public readonly int connectionId;
            public readonly byte[] data;
            public Event(EventType type, int connectionId, byte[] data) { this.type = type; this.connectionId = connectionId; this.data = data; }
        }

        // One TCP connection; its socket is written from the main thread and read on its own thread.
        sealed class Peer
        {
            public readonly int id;
            public readonly TcpClient client;
            public readonly string address;
            readonly object _sendLock = new object();

            public Peer(int id, TcpClient client)
            {
                this.id = id;
                this.client = client;
                client.NoDelay = true;
                client.SendTimeout = 5000;
                if (client.Client.RemoteEndPoint is IPEndPoint remote)
                    address = (remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address).ToString();
            }

            /// <summary>
            /// Writes the frame on the calling thread, under a lock, and blocks until the bytes are
            /// written or the 5-second send timeout fails the write, which closes the socket.
            /// Telepathy instead queues each message for a per-connection send thread, so its
            /// senders do not block.
            /// </summary>
            public void Send(byte[] payload)
            {
                try
                {
                    var header = new byte[4];
                    System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, payload.Length);
                    lock (_sendLock)
                    {
                        NetworkStream stream = client.GetStream();
                        stream.Write(header, 0, 4);
                        stream.Write(payload, 0, payload.Length);
                    }
                }
                catch (Exception) { Close(); }
            }
            public void Close() => client.Close();

            // Reads frames until the socket closes; each is queued as Data, then one Disconnected.
            public void ReceiveLoop(ConcurrentQueue<Event> events)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var header = new byte[4];
                    while (true)
                    {
                        stream.ReadExactly(header, 0, 4);
                        int size = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(header);
                        if (size < 0 || size > MaxMessageSize) break;
                        var payload = new byte[size];
                        stream.ReadExactly(payload, 0, size);
                        events.Enqueue(new Event(EventType.Data, id, payload));
                    }
                }
                catch (Exception) { }
                Close();
                events.Enqueue(new Event(EventType.Disconnected, id, null));
            }
        }

        // A server run: what its threads queue after it stops is never read.
        sealed class ServerRun
        {
            public TcpListener listener;
            public readonly ConcurrentDictionary<int, Peer> peers = new ConcurrentDictionary<int, Peer>();
            public readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
            public int lastId;
        }
        // A client connection attempt, likewise.
        sealed class ClientRun
        {
            public volatile Peer peer;
            public volatile bool closed;
            public readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
        }

        ServerRun _server;
        ClientRun _client;

        // ---- server ----
        internal void ServerStart()
        {
            if (_server is not null) return;
            var run = new ServerRun();
            try
            {
                run.listener = Socket.OSSupportsIPv6 ? new TcpListener(IPAddress.IPv6Any, port) : new TcpListener(IPAddress.Any, port);
                if (Socket.OSSupportsIPv6) run.listener.Server.DualMode = true;
                run.listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError($"Server.Start failed on port {port}: {e.Message}");
                return;
            }
            _server = run;
            new Thread(() => AcceptLoop(run)) { IsBackground = true, Name = "Telepathy server" }.Start();
        }
        static void AcceptLoop(ServerRun run)
        {
            try
            {
                while (true)
                {
                    TcpClient client = run.listener.AcceptTcpClient();
                    var peer = new Peer(Interlocked.Increment(ref run.lastId), client);
                    run.peers[peer.id] = peer;
                    run.events.Enqueue(new Event(EventType.Connected, peer.id, null));
                    new Thread(() => peer.ReceiveLoop(run.events)) { IsBackground = true, Name = $"Telepathy server {peer.id}" }.Start();
                }
            }
            catch (Exception) { }
        }
        internal void ServerStop()
        {
            ServerRun run = _server;
            _server = null;
            if (run is null) return;
            run.listener.Stop();
            foreach (Peer peer in run.peers.Values) peer.Close();
        }
        internal void ServerSend(int connectionId, byte[] payload)
        {
            if (_server is not null && _server.peers.TryGetValue(connectionId, out Peer peer)) peer.Send(payload);
        }
        internal void ServerDisconnect(int connectionId)
        {
            if (_server is not null && _server.peers.TryGetValue(connectionId, out Peer peer)) peer.Close();
        }

        // ---- client ----
        internal void ClientConnect(string address)
        {
            ClientDisconnect();
            var run = new ClientRun();
            _client = run;
            new Thread(() =>
            {
                var client = new TcpClient();
                try { client.Connect(address, port); }
                catch (Exception e)
                {
                    Debug.LogWarning($"Client connection to {address}:{port} failed: {e.Message}");
                    client.Close();
                    run.events.Enqueue(new Event(EventType.Disconnected, 0, null));
                    return;
                }
                var peer = new Peer(0, client);
                run.peer = peer;
                if (run.closed) { peer.Close(); return; }
                run.events.Enqueue(new Event(EventType.Connected, 0, null));
                peer.ReceiveLoop(run.events);
            }) { IsBackground = true, Name = "Telepathy client" }.Start();
        }
        internal void ClientSend(byte[] payload) => _client?.peer?.Send(payload);
        internal void ClientDisconnect()
        {
            ClientRun run = _client;
            _client = null;
            if (run is null) return;
            run.closed = true;
            run.peer?.Close();
        }

        // ---- the main thread's side ----
        internal void Poll()
        {
            ServerRun server = _server;
            // Drains every queued event in a single call. Mirror's TelepathyTransport limits how
            // many received messages it processes per tick and leaves the rest for later frames.
            while (server is not null && _server == server && server.events.TryDequeue(out Event e))
            {
                switch (e.type)
                {
                    case EventType.Connected:
                        if (server.peers.TryGetValue(e.connectionId, out Peer peer)) NetworkServer.OnTransportConnected(e.connectionId, peer.address);
                        break;
                    case EventType.Data:
                        NetworkServer.OnTransportData(e.connectionId, e.data);
                        break;
                    case EventType.Disconnected:
                        server.peers.TryRemove(e.connectionId, out _);
                        NetworkServer.OnTransportDisconnected(e.connectionId);
                        break;
                }
            }
            ClientRun client = _client;
            while (client is not null && _client == client && client.events.TryDequeue(out Event e))
            {
                switch (e.type)
                {
                    case EventType.Connected: NetworkClient.OnTransportConnected(); break;
                    case EventType.Data: NetworkClient.OnTransportData(e.data); break;
                    case EventType.Disconnected:
                        _client = null;
                        NetworkClient.OnTransportDisconnected();
                        break;
                }
            }
        }

        void OnDestroy()
        {
            ServerStop();
            ClientDisconnect();
        }
    }
}
