// Stand-in for Mirror's NetworkIdentity: the netId the server gives an object when it spawns it, its
// server/client/owner state as Mirror defines it (read from NetworkServer.spawned, NetworkClient.spawned
// and NetworkClient.localPlayer, so a copy made by Instantiate is never taken for the spawned original),
// and the NetworkBehaviours on it and its children. One made while a scene is being built is a scene
// object (sceneId != 0), which the server spawns itself.
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        static ulong _lastSceneId;
        internal ulong sceneId;
        NetworkBehaviour[] _behaviours;

        NetworkIdentity()
        {
            // Instantiate also builds components this way, but then copies sceneId from the original.
            if (Engine._suspendLifecycle > 0 && Engine._creationScene is not null && !Engine._buildingPrefab) sceneId = ++_lastSceneId;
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

        public NetworkBehaviour[] NetworkBehaviours => _behaviours ??= GetComponentsInChildren<NetworkBehaviour>(true);
        internal void RefreshBehaviours() => _behaviours = GetComponentsInChildren<NetworkBehaviour>(true);

        void Start()
        {
            if (sceneId != 0 && NetworkServer.active && !isServer) NetworkServer.Spawn(gameObject);
        }

        void OnDestroy()
        {
            if (isServer) NetworkServer.Reset(this);
            else if (isClient) NetworkClient.StopHostObject(this);
        }
    }
}
