// Stand-in for Mirror's NetworkBehaviour: the network state of its NetworkIdentity, the start and stop
// callbacks, and the calls the weaver's generated code makes (stubs/Weaver): a [Command] sends its arguments to
// the server (in host mode, straight to the invoker registered in RemoteProcedureCalls), a [ClientRpc] to the
// host's client and every remote connection observing the object, a [TargetRpc] to the one connection. A
// [SyncVar] store calls GeneratedSyncVarSetter: it sets the field, marks its dirty bit and, in host mode, fires
// the hook; the server sends the changed SyncVars and sync list operations to the observers each frame, and
// GeneratedSyncVarDeserialize fires the hook there.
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

        // ---- SyncVars and sync objects ----
        protected ulong syncVarDirtyBits { get; private set; }
        protected void SetSyncVarDirtyBit(ulong dirtyBit) => syncVarDirtyBits |= dirtyBit;
        readonly List<SyncObject> _syncObjects = new List<SyncObject>();
        protected void InitSyncObject(SyncObject syncObject)
        {
            syncObject._recording = () => isServer;
            _syncObjects.Add(syncObject);
        }
        public virtual bool SerializeSyncVars(NetworkWriter writer, bool forceAll) => false;
        public virtual void DeserializeSyncVars(NetworkReader reader, bool initialState) { }

        internal bool IsDirty => syncVarDirtyBits != 0 || _syncObjects.Exists(o => o.IsDirty);
        internal void ClearDirty()
        {
            syncVarDirtyBits = 0;
            foreach (SyncObject o in _syncObjects) o.ClearChanges();
        }
        internal void SerializeAll(NetworkWriter writer)
        {
            foreach (SyncObject o in _syncObjects) o.OnSerializeAll(writer);
            SerializeSyncVars(writer, true);
        }
        internal void SerializeDelta(NetworkWriter writer)
        {
            foreach (SyncObject o in _syncObjects) o.OnSerializeDelta(writer);
            SerializeSyncVars(writer, false);
        }
        internal void Deserialize(NetworkReader reader, bool initialState)
        {
            foreach (SyncObject o in _syncObjects)
                if (initialState) o.OnDeserializeAll(reader);
                else o.OnDeserializeDelta(reader);
            DeserializeSyncVars(reader, initialState);
        }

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
            if (OnChanged is null || EqualityComparer<T>.Default.Equals(previous, value)) return;
            try { OnChanged(previous, value); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- the generated command and RPC path ----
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
            int hash = RemoteProcedureCalls.GetMethodHash(functionFullName);
            // The channelId argument is ignored in this stub, unlike Mirror, which sends the
            // CommandMessage on that channel.
            if (!NetworkClient.isHostClient)
                NetworkClient.connection.Send(new CommandMessage { netId = netId, componentIndex = (byte)ComponentIndex, functionHash = hash, payload = writer.ToArraySegment() });
            else if (isServer) InvokeHere(hash, RemoteCallType.Command, writer, NetworkServer.localConnection);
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
            int hash = RemoteProcedureCalls.GetMethodHash(functionFullName);
            if (isClient && (includeOwner || !isOwned))
                InvokeHere(hash, RemoteCallType.ClientRpc, writer, null);
            RpcMessage message = Rpc(hash, writer);
            // In this stub the RpcMessage goes to every connection that observes the object, and
            // channelId is ignored; Mirror sends it on the given channel, and only to observers
            // that are ready.
            foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values)
                if (conn.observing.Contains(netIdentity) && (includeOwner || conn != connectionToClient)) conn.Send(message);
        }

        protected void SendTargetRPCInternal(NetworkConnection conn, string functionFullName, NetworkWriter writer, int channelId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError($"TargetRPC {functionFullName} was called on {name} when server not active.");
                return;
            }
            if (!isServer)
            {
                Debug.LogWarning($"TargetRpc {functionFullName} called on {name} but that object has not been spawned or has been unspawned.");
                return;
            }
            // With no connection given and no owner, conn stays null and the call does nothing in
            // this stub, unlike Mirror, which logs an error for a null connection. The channelId
            // argument is ignored here too, while Mirror sends on that channel.
            conn ??= connectionToClient;
            int hash = RemoteProcedureCalls.GetMethodHash(functionFullName);
            if (conn is LocalConnectionToClient) { if (isClient) InvokeHere(hash, RemoteCallType.ClientRpc, writer, null); }
            else conn?.Send(Rpc(hash, writer));
        }

        // In host mode the call runs here at once; for a remote client it crosses as an RpcMessage.
        void InvokeHere(int hash, RemoteCallType callType, NetworkWriter writer, NetworkConnectionToClient sender)
            => RemoteProcedureCalls.Invoke(hash, callType, new NetworkReader(writer.ToArraySegment()), this, sender);
        RpcMessage Rpc(int hash, NetworkWriter writer) => new RpcMessage { netId = netId, componentIndex = (byte)ComponentIndex, functionHash = hash, payload = writer.ToArraySegment() };
    }
}
