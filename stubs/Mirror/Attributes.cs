// Stand-in for Mirror's attributes. There is no weaver: [Command], [ClientRpc], [TargetRpc], [Server],
// [Client], [ServerCallback] and [ClientCallback] are markers (a method called directly runs in place),
// [SyncVar] marks a field (its hook is named for the reader), [Scene] marks a scene path field.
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
