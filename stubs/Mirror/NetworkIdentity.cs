// Stand-in for Mirror's NetworkIdentity: the netId the server gives an object when it spawns it, its
// server/client/owner state as Mirror defines it (read from NetworkServer.spawned, NetworkClient.spawned
// and NetworkClient.localPlayer, so a copy made by Instantiate is never taken for the spawned original),
// and the NetworkBehaviours on it and its children. One made while a scene is being built is a scene
// object (sceneId: the scene path's hash and its order in the scene, the same in every process), which the
// server spawns itself; one in a prefab gets the prefab's assetId (from its name), by which a client makes it.
// Its state crosses as a payload: every behaviour's sync objects and SyncVars, all or only what changed.
using System;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        internal ulong sceneId;
        internal Guid assetId;
        NetworkBehaviour[] _behaviours;

        NetworkIdentity()
        {
            // Instantiate also builds components this way, but then copies sceneId from the original.
            if (Engine._suspendLifecycle > 0 && Engine._creationScene is not null && !Engine._buildingPrefab)
                sceneId = (ulong)(uint)RemoteCalls.RemoteProcedureCalls.GetMethodHash(Engine._creationScene.path ?? string.Empty) << 32 | ++Engine._creationScene.networkIdentities;
        }

        // The identities of a prefab just built take its assetId.
        internal static void MarkPrefab(GameObject prefab)
        {
            // In this stub, assetId is an MD5 hash of the prefab's name, so prefabs with the same
            // name share one. Mirror takes it from the prefab asset's GUID.
            byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(prefab.name));
            foreach (NetworkIdentity identity in prefab.GetComponentsInChildren<NetworkIdentity>(true)) identity.assetId = new Guid(hash);
        }

        public uint netId { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        public bool isServer => netId != 0 && NetworkServer.spawned.TryGetValue(netId, out NetworkIdentity found) && ReferenceEquals(found, this);
        public bool isClient => netId != 0 && NetworkClient.spawned.TryGetValue(netId, out NetworkIdentity found) && ReferenceEquals(found, this);
        public bool isLocalPlayer => ReferenceEquals(NetworkClient.localPlayer, this);
        public bool isOwned => isClient && (isRemoteOwner || connectionToClient is not null && connectionToClient == NetworkServer.localConnection);
        internal bool isRemoteOwner;
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;

        // its own: those of a child with an identity of its own belong to that one
        public NetworkBehaviour[] NetworkBehaviours => _behaviours ??= Array.FindAll(GetComponentsInChildren<NetworkBehaviour>(true), b => b.netIdentity == this);
        internal void RefreshBehaviours() => _behaviours = null;

        // ---- the state payload ----
        internal byte[] SerializeAll()
        {
            var writer = new NetworkWriter();
            foreach (NetworkBehaviour behaviour in NetworkBehaviours) behaviour.SerializeAll(writer);
            return writer.ToArray();
        }
        // What changed since the last call (null if nothing): a mask of the changed behaviours, then their changes.
        internal byte[] SerializeDelta()
        {
            NetworkBehaviour[] behaviours = NetworkBehaviours;
            ulong mask = 0;
            for (int i = 0; i < behaviours.Length && i < 64; i++) if (behaviours[i] && behaviours[i].IsDirty) mask |= 1UL << i;
            if (mask == 0) return null;
            var writer = new NetworkWriter();
            writer.WriteULong(mask);
            for (int i = 0; i < behaviours.Length && i < 64; i++)
                if ((mask & 1UL << i) != 0) behaviours[i].SerializeDelta(writer);
            ClearDirty();
            return writer.ToArray();
        }
        internal void ClearDirty()
        {
            foreach (NetworkBehaviour behaviour in NetworkBehaviours) if (behaviour) behaviour.ClearDirty();
        }
        internal void Deserialize(NetworkReader reader, bool initialState)
        {
            NetworkBehaviour[] behaviours = NetworkBehaviours;
            ulong mask = initialState ? ulong.MaxValue : reader.ReadULong();
            for (int i = 0; i < behaviours.Length && i < 64; i++)
                if ((mask & 1UL << i) != 0) behaviours[i].Deserialize(reader, initialState);
        }

        void Start()
        {
            if (sceneId != 0 && NetworkServer.active && !isServer) NetworkServer.Spawn(gameObject);
        }

        void OnDestroy()
        {
            if (isServer) NetworkServer.UnSpawnInternal(this);
            else if (isClient) NetworkClient.StopClientObject(this);
        }
    }
}
