// Stand-in for Mirror.RemoteCalls: the table of generated command and RPC invokers, keyed by a stable
// hash of the function's full name, that NetworkBehaviour.SendCommandInternal/SendRPCInternal call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror.RemoteCalls
{
    public delegate void RemoteCallDelegate(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection);

    internal enum RemoteCallType { Command, ClientRpc }

    public static class RemoteProcedureCalls
    {
        sealed class Invoker
        {
            public Type componentType;
            public RemoteCallType callType;
            public RemoteCallDelegate function;
            public bool requiresAuthority;
        }
        static readonly Dictionary<int, Invoker> _invokers = new Dictionary<int, Invoker>();

        // FNV-1a over the name: the same hash in every process.
        internal static int GetMethodHash(string functionFullName)
        {
            uint hash = 2166136261;
            foreach (char c in functionFullName) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        static void Register(Type componentType, string functionFullName, RemoteCallType callType, RemoteCallDelegate func, bool requiresAuthority = false)
        {
            int hash = GetMethodHash(functionFullName);
            if (_invokers.TryGetValue(hash, out Invoker old) && (old.componentType != componentType || old.callType != callType))
                Debug.LogError($"Function {old.componentType}.{functionFullName} and {componentType}.{functionFullName} have the same hash.");
            _invokers[hash] = new Invoker { componentType = componentType, callType = callType, function = func, requiresAuthority = requiresAuthority };
        }
        // requiresAuthority: the server runs the command only from the connection that owns the object.
        public static void RegisterCommand(Type componentType, string functionFullName, RemoteCallDelegate func, bool requiresAuthority)
            => Register(componentType, functionFullName, RemoteCallType.Command, func, requiresAuthority);
        internal static bool RequiresAuthority(int functionHash) => !_invokers.TryGetValue(functionHash, out Invoker invoker) || invoker.requiresAuthority;
        public static void RegisterRpc(Type componentType, string functionFullName, RemoteCallDelegate func)
            => Register(componentType, functionFullName, RemoteCallType.ClientRpc, func);

        // Runs the registered invoker on the component; an exception in it is logged, as for a received message.
        internal static bool Invoke(int functionHash, RemoteCallType callType, NetworkReader reader, NetworkBehaviour component, NetworkConnectionToClient senderConnection)
        {
            if (!_invokers.TryGetValue(functionHash, out Invoker invoker) || invoker.callType != callType || !invoker.componentType.IsInstanceOfType(component))
            {
                Debug.LogError($"Found no {callType} function with hash {functionHash} for {component.GetType()} on {component.name}.");
                return false;
            }
            try { invoker.function(component, reader, senderConnection); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}
