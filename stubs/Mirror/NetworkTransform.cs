// Stand-in for Mirror's NetworkTransform: position and rotation, when syncPosition is on. The owner's client
// sends its object's moves to the server (CmdClientToServerSync); the server sends the moves of its objects,
// these included, to the observers as state (the owner keeps its own). RpcTeleport moves the object on the
// server and on every client. Its network code is written out as the weaver would make it (stubs are not woven).
using Mirror.RemoteCalls;
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool syncPosition = true;
        Vector3 _sentPosition;
        Quaternion _sentRotation;

        bool Moved => transform.position != _sentPosition || !transform.rotation.Equals(_sentRotation);

        void LateUpdate()
        {
            if (!syncPosition || !Moved) return;
            if (isServer) SetSyncVarDirtyBit(1UL);
            else if (isClient && isOwned && NetworkClient.ready)
            {
                _sentPosition = transform.position;
                _sentRotation = transform.rotation;
                CmdClientToServerSync(_sentPosition, _sentRotation);
            }
        }

        public override bool SerializeSyncVars(NetworkWriter writer, bool forceAll)
        {
            if (!forceAll) writer.WriteULong(syncVarDirtyBits);
            if (!forceAll && syncVarDirtyBits == 0) return false;
            _sentPosition = transform.position;
            _sentRotation = transform.rotation;
            writer.WriteVector3(_sentPosition);
            writer.WriteQuaternion(_sentRotation);
            return true;
        }
        public override void DeserializeSyncVars(NetworkReader reader, bool initialState)
        {
            if (!initialState && reader.ReadULong() == 0) return;
            Vector3 position = reader.ReadVector3();
            Quaternion rotation = reader.ReadQuaternion();
            // The pose is applied at once; Mirror's NetworkTransform buffers snapshots and
            // interpolates between them.
            if (!isOwned) transform.SetPositionAndRotation(position, rotation);
        }

        static NetworkTransform()
        {
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkTransform), "System.Void Mirror.NetworkTransform::CmdClientToServerSync(UnityEngine.Vector3,UnityEngine.Quaternion)", InvokeUserCode_Move, true);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkTransform), "System.Void Mirror.NetworkTransform::RpcTeleport(UnityEngine.Vector3,UnityEngine.Quaternion)", InvokeUserCode_Move);
        }

        [Command]
        void CmdClientToServerSync(Vector3 position, Quaternion rotation)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteVector3(position);
            writer.WriteQuaternion(rotation);
            SendCommandInternal("System.Void Mirror.NetworkTransform::CmdClientToServerSync(UnityEngine.Vector3,UnityEngine.Quaternion)", writer, Channels.Reliable, true);
            NetworkWriterPool.Return(writer);
        }

        [ClientRpc]
        public void RpcTeleport(Vector3 destination, Quaternion rotation)
        {
            transform.SetPositionAndRotation(destination, rotation);
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteVector3(destination);
            writer.WriteQuaternion(rotation);
            SendRPCInternal("System.Void Mirror.NetworkTransform::RpcTeleport(UnityEngine.Vector3,UnityEngine.Quaternion)", writer, Channels.Reliable, true);
            NetworkWriterPool.Return(writer);
        }
        // both bodies: the object goes to the position and rotation sent
        static void InvokeUserCode_Move(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
            => obj.transform.SetPositionAndRotation(reader.ReadVector3(), reader.ReadQuaternion());
    }
}
