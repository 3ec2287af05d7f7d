// Stand-in for Mirror's attributes, read by the weaver (stubs/Weaver): a [Command], [ClientRpc] or [TargetRpc]
// method sends its arguments (channel, requiresAuthority, includeOwner/excludeOwner as given here) and its body
// runs from the registered invoker; a [SyncVar] field is set through its Network_ property (dirty bit, hook) and
// serialized; a [ServerCallback]/[ClientCallback] method returns at once when the server/client is not active.
// [Server] and [Client] are unused markers; [Scene] marks a scene path field.
using System;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute
    {
        public int channel = Channels.Reliable;
        public bool requiresAuthority = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
        public int channel = Channels.Reliable;
        public bool includeOwner = true;
        public bool excludeOwner;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TargetRpcAttribute : Attribute
    {
        public int channel = Channels.Reliable;
    }

    [AttributeUsage(AttributeTargets.Method)] public sealed class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SceneAttribute : Attribute { }
}
