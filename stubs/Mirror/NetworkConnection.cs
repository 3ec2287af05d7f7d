// Stand-in for Mirror's NetworkConnection, NetworkConnectionToClient and NetworkConnectionToServer, with the
// host's local pair (connection id 0, address "localhost"): a message sent on a local connection is packed
// and read back at once on the other side; on a remote one it goes through the TelepathyTransport.
using System.Collections.Generic;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }
        internal readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();

        internal NetworkConnection(int connectionId) { this.connectionId = connectionId; }

        public void Send<T>(T message, int channelId = Channels.Reliable) where T : struct, NetworkMessage => SendBytes(MessagePacking.Pack(message));
        internal abstract void SendBytes(byte[] data);
        public abstract void Disconnect();

        public override string ToString() => $"connection({connectionId})";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public readonly string address;
        // the objects spawned on this (remote) client
        internal readonly HashSet<NetworkIdentity> observing = new HashSet<NetworkIdentity>();

        internal NetworkConnectionToClient(int connectionId, string address) : base(connectionId) { this.address = address; }

        internal override void SendBytes(byte[] data) => NetworkServer.transport?.ServerSend(connectionId, data);
        // A kick: the transport closes the socket and reports the disconnect on the next poll.
        public override void Disconnect()
        {
            isReady = false;
            NetworkServer.transport?.ServerDisconnect(connectionId);
        }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        internal NetworkConnectionToServer() : base(0) { }

        internal override void SendBytes(byte[] data) => NetworkClient.transport?.ClientSend(data);
        public override void Disconnect() => NetworkClient.Disconnect();
    }

    internal sealed class LocalConnectionToClient : NetworkConnectionToClient
    {
        internal LocalConnectionToClient() : base(0, "localhost") { }

        internal override void SendBytes(byte[] data) => NetworkClient.OnData(data);
        // Disconnecting the host's own client stops it, as the server's end of it goes away.
        public override void Disconnect()
        {
            isReady = false;
            NetworkClient.Disconnect();
        }
    }

    internal sealed class LocalConnectionToServer : NetworkConnectionToServer
    {
        internal override void SendBytes(byte[] data)
        {
            if (NetworkServer.localConnection is not null) NetworkServer.OnData(NetworkServer.localConnection, data);
        }
    }
}
