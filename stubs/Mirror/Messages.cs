// Stand-in for Mirror's NetworkMessage, the built-in messages GeneratedNetworkCode serializes, SceneOperation,
// Channels, and the message framing: a message is its id (a ushort from a stable hash of the type's full
// name) followed by the fields, written by Writer<T> and read by Reader<T>.
using System;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    /// <summary>
    /// Only the reliable channel is defined in this stub; Mirror's Channels also has Unreliable
    /// (1).
    /// </summary>
    public static class Channels
    {
        public const int Reliable = 0;
    }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    public struct ReadyMessage : NetworkMessage { }
    public struct NotReadyMessage : NetworkMessage { }
    public struct AddPlayerMessage : NetworkMessage { }
    public struct SceneMessage : NetworkMessage
    {
        public string sceneName;
        public SceneOperation sceneOperation;
        public bool customHandling;
    }
    public struct CommandMessage : NetworkMessage
    {
        public uint netId;
        public byte componentIndex;
        public int functionHash;
        public ArraySegment<byte> payload;
    }
    public struct RpcMessage : NetworkMessage
    {
        public uint netId;
        public byte componentIndex;
        public int functionHash;
        public ArraySegment<byte> payload;
    }
    public struct SpawnMessage : NetworkMessage
    {
        public uint netId;
        public bool isLocalPlayer;
        public bool isOwner;
        public ulong sceneId;
        public Guid assetId;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public ArraySegment<byte> payload;
    }
    public struct ChangeOwnerMessage : NetworkMessage
    {
        public uint netId;
        public bool isOwner;
        public bool isLocalPlayer;
    }
    public struct ObjectSpawnStartedMessage : NetworkMessage { }
    public struct ObjectSpawnFinishedMessage : NetworkMessage { }
    public struct ObjectDestroyMessage : NetworkMessage { public uint netId; }
    public struct ObjectHideMessage : NetworkMessage { public uint netId; }
    public struct EntityStateMessage : NetworkMessage
    {
        public uint netId;
        public ArraySegment<byte> payload;
    }
    public struct NetworkPingMessage : NetworkMessage { public double clientTime; }
    public struct NetworkPongMessage : NetworkMessage
    {
        public double clientTime;
        public double serverTime;
    }

    internal static class NetworkMessageId<T> where T : struct, NetworkMessage
    {
        public static readonly ushort Id = MessagePacking.StableId(typeof(T).FullName);
    }

    internal static class MessagePacking
    {
        // FNV-1a over the name, folded to 16 bits: the same id in every process.
        internal static ushort StableId(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (ushort)(hash ^ (hash >> 16));
        }

        internal static byte[] Pack<T>(T message) where T : struct, NetworkMessage
        {
            if (Writer<T>.write is null) throw new InvalidOperationException($"No writer for message {typeof(T)}: was GeneratedNetworkCode.InitReadWriters run?");
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            try
            {
                writer.WriteUShort(NetworkMessageId<T>.Id);
                Writer<T>.write(writer, message);
                return writer.ToArray();
            }
            finally { NetworkWriterPool.Return(writer); }
        }

        // The handler table entry for T: reads the message back and hands it on.
        internal static Action<NetworkConnection, NetworkReader> Wrap<T>(Action<NetworkConnection, T> handler) where T : struct, NetworkMessage
            => (conn, reader) =>
            {
                if (Reader<T>.read is null) throw new InvalidOperationException($"No reader for message {typeof(T)}: was GeneratedNetworkCode.InitReadWriters run?");
                handler(conn, Reader<T>.read(reader));
            };
    }
}
