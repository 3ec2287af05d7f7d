// Stand-in for Mirror's NetworkBehaviour: the network state of its NetworkIdentity, the start and stop
// callbacks, and the calls the weaver's generated code makes (stubs/Weaver): a [Command], [ClientRpc] or
// [TargetRpc] method calls SendCommandInternal/SendRPCInternal/SendTargetRPCInternal, which hand the written
// payload, read back through a NetworkReader, to the invoker registered in RemoteProcedureCalls, in host mode.
// A [SyncVar] store calls GeneratedSyncVarSetter: it sets the field, marks its dirty bit and, in host mode,
// fires the hook.
using System;
using System.Collections.Generic;
using Mirror.RemoteCalls;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public struct NetworkBehaviourSyncVar
        {
            public uint netId;
            public byte componentIndex;

            public NetworkBehaviourSyncVar(uint netId, int componentIndex)
            {
                this.netId = netId;
                this.componentIndex = (byte)componentIndex;
            }
        }

        ulong _syncVarHookGuard;

        // The identity on this object or the nearest parent.
        public NetworkIdentity netIdentity
        {
            get
            {
                for (Transform t = transform; t is not null; t = t.parent)
                    if (t.GetComponent<NetworkIdentity>() is NetworkIdentity identity) return identity;
                return null;
            }
        }
        public uint netId => netIdentity?.netId ?? 0;
        public bool isServer => netIdentity?.isServer ?? false;
        public bool isClient => netIdentity?.isClient ?? false;
        public bool isLocalPlayer => netIdentity?.isLocalPlayer ?? false;
        public bool isServerOnly => netIdentity?.isServerOnly ?? false;
        public bool isClientOnly => netIdentity?.isClientOnly ?? false;
        public bool isOwned => netIdentity?.isOwned ?? false;
        public bool hasAuthority => isOwned;
        public NetworkConnectionToClient connectionToClient => netIdentity?.connectionToClient;
        public NetworkConnection connectionToServer => isOwned ? NetworkClient.connection : null;
        public int ComponentIndex => netIdentity is NetworkIdentity identity ? Array.IndexOf(identity.NetworkBehaviours, this) : -1;

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }

        // ---- SyncVars and sync objects: kept here, not replicated ----
        protected ulong syncVarDirtyBits { get; private set; }
        protected void InitSyncObject(SyncObject syncObject) { }
        public virtual bool SerializeSyncVars(NetworkWriter writer, bool forceAll) => false;
        public virtual void DeserializeSyncVars(NetworkReader reader, bool initialState) { }

        public void GeneratedSyncVarSetter<T>(T value, ref T field, ulong dirtyBit, Action<T, T> OnChanged)
        {
            if (EqualityComparer<T>.Default.Equals(value, field)) return;
            T oldValue = field;
            field = value;
            syncVarDirtyBits |= dirtyBit;
            // In host mode the server's change is the client's too, so the hook fires (once, not from within itself).
            if (OnChanged is null || !NetworkServer.active || !NetworkClient.isHostClient || (_syncVarHookGuard & dirtyBit) != 0) return;
            _syncVarHookGuard |= dirtyBit;
            try { OnChanged(oldValue, value); }
            finally { _syncVarHookGuard &= ~dirtyBit; }
        }
        public void GeneratedSyncVarDeserialize<T>(ref T field, Action<T, T> OnChanged, T value)
        {
            T previous = field;
            field = value;
            if (OnChanged is not null && !EqualityComparer<T>.Default.Equals(previous, value)) OnChanged(previous, value);
        }

        // ---- the generated command and RPC path (host mode; nothing crosses to a remote client) ----
        protected void SendCommandInternal(string functionFullName, NetworkWriter writer, int channelId, bool requiresAuthority = true)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError($"Command Function {functionFullName} called on {name} without an active client.");
                return;
            }
            if (!NetworkClient.ready)
            {
                Debug.LogWarning($"Command Function {functionFullName} called on {name} while NetworkClient is not ready.");
                return;
            }
            if (requiresAuthority && !isLocalPlayer && !isOwned)
            {
                Debug.LogWarning($"Command Function {functionFullName} called on {name} without authority.");
                return;
            }
            if (!NetworkClient.isHostClient || !isServer) return;
            var reader = new NetworkReader(writer.ToArraySegment());
            RemoteProcedureCalls.Invoke(RemoteProcedureCalls.GetMethodHash(functionFullName), RemoteCallType.Command, reader, this, NetworkServer.localConnection);
        }

        protected void SendRPCInternal(string functionFullName, NetworkWriter writer, int channelId, bool includeOwner)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError($"RPC Function {functionFullName} called without an active server.");
                return;
            }
            if (!isServer)
            {
                Debug.LogWarning($"ClientRpc {functionFullName} called on un-spawned object: {name}");
                return;
            }
            if (!isClient || (!includeOwner && isOwned)) return;
            var reader = new NetworkReader(writer.ToArraySegment());
            RemoteProcedureCalls.Invoke(RemoteProcedureCalls.GetMethodHash(functionFullName), RemoteCallType.ClientRpc, reader, this, null);
        }

        protected void SendTargetRPCInternal(NetworkConnection conn, string functionFullName, NetworkWriter writer, int channelId)
        {
            // (replication to a remote connection comes with the replication)
            conn ??= connectionToClient;
            if (conn is not LocalConnectionToClient || !isClient) return;
            var reader = new NetworkReader(writer.ToArraySegment());
            RemoteProcedureCalls.Invoke(RemoteProcedureCalls.GetMethodHash(functionFullName), RemoteCallType.ClientRpc, reader, this, null);
        }
    }
}
