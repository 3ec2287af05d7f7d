// Stand-in for Mirror's NetworkTransform: a plain component; position is not synchronized, and
// RpcTeleport (a [ClientRpc] called in place) moves the transform.
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool syncPosition = true;

        [ClientRpc]
        public void RpcTeleport(Vector3 destination, Quaternion rotation)
        {
            transform.SetPositionAndRotation(destination, rotation);
        }
    }
}
