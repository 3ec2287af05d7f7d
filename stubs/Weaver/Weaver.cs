// Stands in for Mirror's weaver: rewrites the compiled game assembly in place (and its portable PDB), for each
// type deriving from Mirror.NetworkBehaviour:
// - [Command]/[ClientRpc]/[TargetRpc] methods: the body moves to UserCode_<name>__<parameter types>; the method
//   writes its arguments with NetworkWriter.Write<T> and calls SendCommandInternal/SendRPCInternal/
//   SendTargetRPCInternal; a static InvokeUserCode_ reads them back and calls UserCode_; the static constructor
//   registers it in RemoteProcedureCalls.
// - [SyncVar] fields: a Network<field> property (hand-written ones are kept, their dirty bit checked) whose setter
//   calls GeneratedSyncVarSetter; every store to the field outside the constructors goes through that setter;
//   SerializeSyncVars/DeserializeSyncVars overrides.
// - SyncObject fields: InitSyncObject(field) in the constructors, after the base constructor call.
// - [ServerCallback]/[ClientCallback] methods: return at once (with the default value) when the server/client
//   is not active.
// Usage: Weaver <assembly> <referenced assemblies or their directories>...
// A woven assembly carries the type <MirrorWeaved>: a second run leaves it as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

sealed class WeaveError : Exception
{
    public WeaveError(string message) : base(message) { }
}

static class Weaver
{
    const string Marker = "<MirrorWeaved>";
    static ModuleDefinition module, stubs;
    static TypeDefinition networkBehaviour;
    static MethodReference serverActive, clientActive, logError, writeT, readT, syncVarSetter, syncVarDeserialize;

    static int Main(string[] args)
    {
        try
        {
            Weave(args[0], args.Skip(1));
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"{args.FirstOrDefault()}: error WEAVER: {(e is WeaveError ? e.Message : e.ToString())}");
            return 1;
        }
    }

    static void Weave(string path, IEnumerable<string> references)
    {
        var resolver = new DefaultAssemblyResolver();
        foreach (string dir in references.Select(r => Directory.Exists(r) ? r : Path.GetDirectoryName(Path.GetFullPath(r))).Distinct())
            resolver.AddSearchDirectory(dir);
        string pdb = Path.ChangeExtension(path, ".pdb");
        bool symbols = File.Exists(pdb);
        var parameters = new ReaderParameters { AssemblyResolver = resolver, ReadingMode = ReadingMode.Immediate, ReadSymbols = symbols };
        if (symbols)
        {
            parameters.SymbolStream = new MemoryStream(File.ReadAllBytes(pdb));
            parameters.SymbolReaderProvider = new PortablePdbReaderProvider();
        }
        using AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(new MemoryStream(File.ReadAllBytes(path)), parameters);
        module = assembly.MainModule;
        if (module.GetType(Marker) is not null) return;

        AssemblyNameReference stubsName = module.AssemblyReferences.FirstOrDefault(a => a.Name == "Stubs") ?? throw new WeaveError("no reference to Stubs (Mirror).");
        stubs = resolver.Resolve(stubsName).MainModule;
        networkBehaviour = MirrorType("Mirror.NetworkBehaviour");
        serverActive = Import("Mirror.NetworkServer", "get_active");
        clientActive = Import("Mirror.NetworkClient", "get_active");
        logError = Import("UnityEngine.Debug", "LogError", 1);
        writeT = Import("Mirror.NetworkWriter", "Write");
        readT = Import("Mirror.NetworkReader", "Read");
        syncVarSetter = Import("Mirror.NetworkBehaviour", "GeneratedSyncVarSetter");
        syncVarDeserialize = Import("Mirror.NetworkBehaviour", "GeneratedSyncVarDeserialize");

        List<TypeDefinition> types = module.GetTypes().ToList();
        var properties = new Dictionary<FieldDefinition, PropertyDefinition>();
        foreach (TypeDefinition type in types.Where(t => DerivesFrom(t, "Mirror.NetworkBehaviour")))
        {
            // This stub rejects SyncVars and remote calls on a type that reaches NetworkBehaviour
            // through another class. Mirror's weaver does weave such types, offsetting the dirty
            // bits by the base classes' SyncVars.
            if (type.BaseType.FullName != "Mirror.NetworkBehaviour")
            {
                if (type.Fields.Any(f => Attr(f, "SyncVarAttribute") is not null) || type.Methods.Any(m => RemoteAttr(m) is not null))
                    throw new WeaveError($"{type.FullName} derives from NetworkBehaviour through {type.BaseType.FullName}: not supported.");
                continue;
            }
            WeaveRemoteCalls(type);
            WeaveSyncVars(type, properties);
            WeaveSyncObjects(type);
            WeaveCallbacks(type);
        }

        // Stores to SyncVar fields go through the Network_ setters, except in the declaring type's constructors.
        foreach (MethodDefinition method in types.SelectMany(t => t.Methods).Where(m => m.HasBody))
            foreach (Instruction ins in method.Body.Instructions)
                if (ins.OpCode == OpCodes.Stfld && ins.Operand is FieldDefinition field && properties.TryGetValue(field, out PropertyDefinition property)
                    && !(method.IsConstructor && !method.IsStatic && method.DeclaringType == field.DeclaringType)
                    && method != property.GetMethod && method != property.SetMethod)
                {
                    ins.OpCode = OpCodes.Call;
                    ins.Operand = property.SetMethod;
                }

        module.Types.Add(new TypeDefinition("", Marker, TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
        assembly.Write(path, new WriterParameters { WriteSymbols = symbols, SymbolWriterProvider = symbols ? new PortablePdbWriterProvider() : null });
    }

    // ---- [Command], [ClientRpc], [TargetRpc] ----
    static CustomAttribute RemoteAttr(MethodDefinition m) => Attr(m, "CommandAttribute") ?? Attr(m, "ClientRpcAttribute") ?? Attr(m, "TargetRpcAttribute");

    static void WeaveRemoteCalls(TypeDefinition type)
    {
        var registrations = new List<Instruction>();
        foreach (MethodDefinition method in type.Methods.ToList())
        {
            CustomAttribute attr = RemoteAttr(method);
            string kind = attr?.AttributeType.Name;
            if (attr is null || type.Methods.Any(m => m.Name == "UserCode_" + method.Name || m.Name.StartsWith("UserCode_" + method.Name + "__"))) continue;
            if (method.ReturnType.MetadataType != MetadataType.Void || method.IsStatic)
                throw new WeaveError($"{method.FullName}: a [{kind}] method must be an instance method returning void.");
            string suffix = method.Name + string.Concat(method.Parameters.Select(p => "__" + p.ParameterType.Name.Replace("[]", "Array")));
            string fullName = method.FullName;
            int channel = Arg(attr, "channel", 0);
            bool target = kind == "TargetRpcAttribute", command = kind == "CommandAttribute";
            // Only a TargetRpc's leading connection parameter gets special handling here. A
            // NetworkConnectionToClient parameter of a [Command] is written and read back like any
            // other argument, whereas Mirror's weaver leaves it out of the message and passes the
            // sender's connection.
            bool connection = target && method.Parameters.Count > 0 && DerivesFrom(method.Parameters[0].ParameterType, "Mirror.NetworkConnection", true);

            // UserCode_: the original body, with its debug information.
            var user = new MethodDefinition("UserCode_" + suffix, MethodAttributes.Family | MethodAttributes.HideBySig, method.ReturnType);
            foreach (ParameterDefinition p in method.Parameters)
            {
                user.Parameters.Add(new ParameterDefinition(p.Name, p.Attributes, p.ParameterType));
                if (p.HasConstant) user.Parameters[p.Index].Constant = p.Constant;
            }
            MoveBody(method, user);
            type.Methods.Add(user);

            // The original: write the arguments and send them.
            MethodBody body = method.Body;
            ILProcessor il = body.GetILProcessor();
            var writer = new VariableDefinition(Ref("Mirror.NetworkWriterPooled"));
            body.Variables.Add(writer);
            body.InitLocals = true;
            il.Emit(OpCodes.Call, Import("Mirror.NetworkWriterPool", "Get"));
            il.Emit(OpCodes.Stloc, writer);
            foreach (ParameterDefinition p in method.Parameters.Skip(connection ? 1 : 0))
            {
                il.Emit(OpCodes.Ldloc, writer);
                il.Emit(OpCodes.Ldarg, p);
                il.Emit(OpCodes.Call, Generic(writeT, p.ParameterType));
            }
            il.Emit(OpCodes.Ldarg_0);
            if (target) il.Append(connection ? Instruction.Create(OpCodes.Ldarg, method.Parameters[0]) : Instruction.Create(OpCodes.Ldnull));
            il.Emit(OpCodes.Ldstr, fullName);
            il.Emit(OpCodes.Ldloc, writer);
            il.Emit(OpCodes.Ldc_I4, channel);
            if (command) il.Emit(Arg(attr, "requiresAuthority", true) ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
            else if (!target) il.Emit(Arg(attr, "includeOwner", true) && !Arg(attr, "excludeOwner", false) ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Call, Import("Mirror.NetworkBehaviour", command ? "SendCommandInternal" : target ? "SendTargetRPCInternal" : "SendRPCInternal"));
            il.Emit(OpCodes.Ldloc, writer);
            il.Emit(OpCodes.Call, Import("Mirror.NetworkWriterPool", "Return"));
            il.Emit(OpCodes.Ret);

            // InvokeUserCode_: read the arguments back and call UserCode_.
            var invoke = new MethodDefinition("InvokeUserCode_" + suffix, MethodAttributes.Family | MethodAttributes.Static | MethodAttributes.HideBySig, module.TypeSystem.Void);
            invoke.Parameters.Add(new ParameterDefinition("obj", ParameterAttributes.None, Ref("Mirror.NetworkBehaviour")));
            invoke.Parameters.Add(new ParameterDefinition("reader", ParameterAttributes.None, Ref("Mirror.NetworkReader")));
            invoke.Parameters.Add(new ParameterDefinition("senderConnection", ParameterAttributes.None, Ref("Mirror.NetworkConnectionToClient")));
            il = invoke.Body.GetILProcessor();
            Instruction call = Instruction.Create(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, command ? serverActive : clientActive);
            il.Emit(OpCodes.Brtrue, call);
            il.Emit(OpCodes.Ldstr, command ? $"Command {method.Name} called on client." : $"RPC {method.Name} called on server.");
            il.Emit(OpCodes.Call, logError);
            il.Emit(OpCodes.Ret);
            il.Append(call);
            il.Emit(OpCodes.Castclass, type);
            foreach (ParameterDefinition p in user.Parameters)
            {
                // On the receiving side this stub passes null for a TargetRpc's connection
                // parameter, whereas Mirror's weaver passes NetworkClient.connection.
                if (connection && p.Index == 0) { il.Emit(OpCodes.Ldnull); continue; }
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Call, Generic(readT, p.ParameterType));
            }
            il.Emit(OpCodes.Call, user);
            il.Emit(OpCodes.Ret);
            type.Methods.Add(invoke);

            // Registration, for the static constructor.
            MethodDefinition typeOf = MirrorType("Mirror.RemoteCalls.RemoteProcedureCalls").Methods.First(m => m.Name == "RegisterRpc")
                .Parameters[0].ParameterType.Resolve().Methods.Single(m => m.Name == "GetTypeFromHandle");
            registrations.Add(Instruction.Create(OpCodes.Ldtoken, type));
            registrations.Add(Instruction.Create(OpCodes.Call, module.ImportReference(typeOf)));
            registrations.Add(Instruction.Create(OpCodes.Ldstr, fullName));
            registrations.Add(Instruction.Create(OpCodes.Ldnull));
            registrations.Add(Instruction.Create(OpCodes.Ldftn, invoke));
            registrations.Add(Instruction.Create(OpCodes.Newobj, Import("Mirror.RemoteCalls.RemoteCallDelegate", ".ctor")));
            if (command) registrations.Add(Instruction.Create(Arg(attr, "requiresAuthority", true) ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0));
            registrations.Add(Instruction.Create(OpCodes.Call, Import("Mirror.RemoteCalls.RemoteProcedureCalls", command ? "RegisterCommand" : "RegisterRpc")));
        }
        if (registrations.Count == 0) return;

        MethodDefinition cctor = type.Methods.FirstOrDefault(m => m.IsConstructor && m.IsStatic);
        if (cctor is null)
        {
            cctor = new MethodDefinition(".cctor", MethodAttributes.Private | MethodAttributes.HideBySig | MethodAttributes.SpecialName
                | MethodAttributes.RTSpecialName | MethodAttributes.Static, module.TypeSystem.Void);
            cctor.Body.Instructions.Add(Instruction.Create(OpCodes.Ret));
            type.Methods.Add(cctor);
        }
        type.IsBeforeFieldInit = false;
        Instruction first = cctor.Body.Instructions[0];
        foreach (Instruction ins in registrations) cctor.Body.GetILProcessor().InsertBefore(first, ins);
    }

    // Moves the body of `from` (instructions, locals, handlers, sequence points and scopes) to `to`, leaving `from` empty.
    static void MoveBody(MethodDefinition from, MethodDefinition to)
    {
        MethodBody a = from.Body, b = to.Body;
        MethodDebugInformation da = from.DebugInformation, db = to.DebugInformation;
        foreach (SequencePoint sp in da.SequencePoints) db.SequencePoints.Add(sp);
        foreach (CustomDebugInformation c in da.CustomDebugInformations) db.CustomDebugInformations.Add(c);
        da.SequencePoints.Clear();
        da.CustomDebugInformations.Clear();
        db.Scope = da.Scope;
        da.Scope = null;

        List<Instruction> instructions = a.Instructions.ToList();
        List<VariableDefinition> variables = a.Variables.ToList();
        List<ExceptionHandler> handlers = a.ExceptionHandlers.ToList();
        a.Instructions.Clear();
        a.Variables.Clear();
        a.ExceptionHandlers.Clear();
        foreach (Instruction ins in instructions)
        {
            if (ins.Operand is ParameterDefinition p) ins.Operand = p.Index < 0 ? b.ThisParameter : to.Parameters[p.Index];
            b.Instructions.Add(ins);
        }
        foreach (VariableDefinition v in variables) b.Variables.Add(v);
        foreach (ExceptionHandler h in handlers) b.ExceptionHandlers.Add(h);
        b.InitLocals = a.InitLocals;
    }

    // ---- [SyncVar] ----
    static void WeaveSyncVars(TypeDefinition type, Dictionary<FieldDefinition, PropertyDefinition> properties)
    {
        List<FieldDefinition> fields = type.Fields.Where(f => Attr(f, "SyncVarAttribute") is not null).ToList();
        if (fields.Count > 64) throw new WeaveError($"{type.FullName}: more than 64 SyncVars.");
        var hooks = new List<MethodDefinition>();
        for (int i = 0; i < fields.Count; i++)
        {
            FieldDefinition field = fields[i];
            ulong bit = 1UL << i;
            string hookName = Arg<string>(Attr(field, "SyncVarAttribute"), "hook", null);
            MethodDefinition hook = hookName is null ? null : type.Methods.FirstOrDefault(m => m.Name == hookName && m.Parameters.Count == 2
                && m.Parameters.All(p => p.ParameterType.FullName == field.FieldType.FullName))
                ?? throw new WeaveError($"{type.FullName}.{field.Name}: no hook method {hookName}({field.FieldType.Name} oldValue, {field.FieldType.Name} newValue).");
            hooks.Add(hook);

            string name = "Network" + field.Name;
            PropertyDefinition property = type.Properties.FirstOrDefault(p => p.Name == name);
            if (property is not null)
            {
                ulong? written = property.SetMethod is null ? null : DirtyBit(property.SetMethod);
                if (written != bit)
                    throw new WeaveError($"{type.FullName}.{field.Name}: the hand-written {name} setter passes dirty bit {written?.ToString() ?? "(none)"}, "
                        + $"but {field.Name} is SyncVar number {i} of {type.Name}, so its bit is {bit}.");
                properties[field] = property;
                continue;
            }
            var get = new MethodDefinition("get_" + name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, field.FieldType);
            ILProcessor il = get.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);
            var set = new MethodDefinition("set_" + name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, module.TypeSystem.Void);
            set.Parameters.Add(new ParameterDefinition("value", ParameterAttributes.None, field.FieldType));
            il = set.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, field);
            il.Emit(OpCodes.Ldc_I8, (long)bit);
            EmitHook(il, hook, field.FieldType);
            il.Emit(OpCodes.Call, Generic(syncVarSetter, field.FieldType));
            il.Emit(OpCodes.Ret);
            property = new PropertyDefinition(name, PropertyAttributes.None, field.FieldType) { GetMethod = get, SetMethod = set };
            type.Methods.Add(get);
            type.Methods.Add(set);
            type.Properties.Add(property);
            properties[field] = property;
        }
        if (fields.Count == 0 || type.Methods.Any(m => m.Name == "SerializeSyncVars")) return;

        // bool SerializeSyncVars(NetworkWriter writer, bool forceAll)
        var serialize = new MethodDefinition("SerializeSyncVars", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, module.TypeSystem.Boolean);
        serialize.Parameters.Add(new ParameterDefinition("writer", ParameterAttributes.None, Ref("Mirror.NetworkWriter")));
        serialize.Parameters.Add(new ParameterDefinition("forceAll", ParameterAttributes.None, module.TypeSystem.Boolean));
        var result = new VariableDefinition(module.TypeSystem.Boolean);
        serialize.Body.Variables.Add(result);
        serialize.Body.InitLocals = true;
        ILProcessor s = serialize.Body.GetILProcessor();
        MethodReference dirtyBits = Import("Mirror.NetworkBehaviour", "get_syncVarDirtyBits");
        s.Emit(OpCodes.Ldarg_0);
        s.Emit(OpCodes.Ldarg_1);
        s.Emit(OpCodes.Ldarg_2);
        s.Emit(OpCodes.Call, Import("Mirror.NetworkBehaviour", "SerializeSyncVars"));
        s.Emit(OpCodes.Stloc, result);
        Instruction next = Instruction.Create(OpCodes.Nop);
        s.Emit(OpCodes.Ldarg_2);
        s.Emit(OpCodes.Brtrue, next);
        s.Emit(OpCodes.Ldarg_1);
        s.Emit(OpCodes.Ldarg_0);
        s.Emit(OpCodes.Call, dirtyBits);
        s.Emit(OpCodes.Call, Import("Mirror.NetworkWriterExtensions", "WriteULong"));
        for (int i = 0; i < fields.Count; i++)
        {
            s.Append(next);
            next = Instruction.Create(OpCodes.Nop);
            Instruction write = Instruction.Create(OpCodes.Ldarg_1);
            s.Emit(OpCodes.Ldarg_2);
            s.Emit(OpCodes.Brtrue, write);
            s.Emit(OpCodes.Ldarg_0);
            s.Emit(OpCodes.Call, dirtyBits);
            s.Emit(OpCodes.Ldc_I8, 1L << i);
            s.Emit(OpCodes.And);
            s.Emit(OpCodes.Brfalse, next);
            s.Append(write);
            s.Emit(OpCodes.Ldarg_0);
            s.Emit(OpCodes.Ldfld, fields[i]);
            s.Emit(OpCodes.Call, Generic(writeT, fields[i].FieldType));
            s.Emit(OpCodes.Ldc_I4_1);
            s.Emit(OpCodes.Stloc, result);
        }
        s.Append(next);
        s.Emit(OpCodes.Ldloc, result);
        s.Emit(OpCodes.Ret);
        type.Methods.Add(serialize);

        // void DeserializeSyncVars(NetworkReader reader, bool initialState)
        var deserialize = new MethodDefinition("DeserializeSyncVars", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, module.TypeSystem.Void);
        deserialize.Parameters.Add(new ParameterDefinition("reader", ParameterAttributes.None, Ref("Mirror.NetworkReader")));
        deserialize.Parameters.Add(new ParameterDefinition("initialState", ParameterAttributes.None, module.TypeSystem.Boolean));
        var mask = new VariableDefinition(module.TypeSystem.UInt64);
        deserialize.Body.Variables.Add(mask);
        deserialize.Body.InitLocals = true;
        ILProcessor d = deserialize.Body.GetILProcessor();
        d.Emit(OpCodes.Ldarg_0);
        d.Emit(OpCodes.Ldarg_1);
        d.Emit(OpCodes.Ldarg_2);
        d.Emit(OpCodes.Call, Import("Mirror.NetworkBehaviour", "DeserializeSyncVars"));
        Instruction all = Instruction.Create(OpCodes.Ldc_I8, -1L), store = Instruction.Create(OpCodes.Stloc, mask);
        d.Emit(OpCodes.Ldarg_2);
        d.Emit(OpCodes.Brtrue, all);
        d.Emit(OpCodes.Ldarg_1);
        d.Emit(OpCodes.Call, Import("Mirror.NetworkReaderExtensions", "ReadULong"));
        d.Emit(OpCodes.Br, store);
        d.Append(all);
        d.Append(store);
        for (int i = 0; i < fields.Count; i++)
        {
            next = Instruction.Create(OpCodes.Nop);
            d.Emit(OpCodes.Ldloc, mask);
            d.Emit(OpCodes.Ldc_I8, 1L << i);
            d.Emit(OpCodes.And);
            d.Emit(OpCodes.Brfalse, next);
            d.Emit(OpCodes.Ldarg_0);
            d.Emit(OpCodes.Ldarg_0);
            d.Emit(OpCodes.Ldflda, fields[i]);
            EmitHook(d, hooks[i], fields[i].FieldType);
            d.Emit(OpCodes.Ldarg_1);
            d.Emit(OpCodes.Call, Generic(readT, fields[i].FieldType));
            d.Emit(OpCodes.Call, Generic(syncVarDeserialize, fields[i].FieldType));
            d.Append(next);
        }
        d.Emit(OpCodes.Ret);
        type.Methods.Add(deserialize);
    }

    // The dirty bit a hand-written setter passes: the last constant loaded before its GeneratedSyncVarSetter call.
    static ulong? DirtyBit(MethodDefinition setter)
    {
        ulong? bit = null;
        foreach (Instruction ins in setter.Body.Instructions)
        {
            if (ins.Operand is MethodReference m && m.Name == "GeneratedSyncVarSetter") return bit;
            long? value = ins.OpCode.Code switch
            {
                Code.Ldc_I8 => (long)ins.Operand,
                Code.Ldc_I4 => (int)ins.Operand,
                Code.Ldc_I4_S => (sbyte)ins.Operand,
                >= Code.Ldc_I4_M1 and <= Code.Ldc_I4_8 => ins.OpCode.Code - Code.Ldc_I4_0,
                _ => null,
            };
            if (value is not null) bit = (ulong)value;
        }
        return null;
    }

    // The hook as an Action<T, T> on this, or null.
    static void EmitHook(ILProcessor il, MethodDefinition hook, TypeReference type)
    {
        if (hook is null) { il.Emit(OpCodes.Ldnull); return; }
        il.Emit(OpCodes.Ldarg_0);
        if (hook.IsVirtual) { il.Emit(OpCodes.Dup); il.Emit(OpCodes.Ldvirtftn, hook); }
        else il.Emit(OpCodes.Ldftn, hook);
        var action = new GenericInstanceType(module.ImportReference(syncVarSetter.Resolve().Parameters[3].ParameterType.GetElementType()));
        action.GenericArguments.Add(type);
        action.GenericArguments.Add(type);
        var ctor = new MethodReference(".ctor", module.TypeSystem.Void, action) { HasThis = true };
        ctor.Parameters.Add(new ParameterDefinition(module.TypeSystem.Object));
        ctor.Parameters.Add(new ParameterDefinition(module.TypeSystem.IntPtr));
        il.Emit(OpCodes.Newobj, ctor);
    }

    // ---- SyncObject fields ----
    static void WeaveSyncObjects(TypeDefinition type)
    {
        List<FieldDefinition> fields = type.Fields.Where(f => !f.IsStatic && DerivesFrom(f.FieldType, "Mirror.SyncObject")).ToList();
        List<MethodDefinition> ctors = type.Methods.Where(m => m.IsConstructor && !m.IsStatic).ToList();
        if (fields.Count == 0 || ctors.Any(c => c.Body.Instructions.Any(i => i.Operand is MethodReference m && m.Name == "InitSyncObject"))) return;
        MethodReference init = Import("Mirror.NetworkBehaviour", "InitSyncObject");
        foreach (MethodDefinition ctor in ctors)
        {
            Instruction at = ctor.Body.Instructions.FirstOrDefault(i => i.OpCode == OpCodes.Call && i.Operand is MethodReference m
                && m.Name == ".ctor" && m.DeclaringType.FullName == type.BaseType.FullName);
            if (at is null) continue; // chains to this(...)
            ctor.Body.SimplifyMacros();
            ILProcessor il = ctor.Body.GetILProcessor();
            foreach (FieldDefinition field in fields)
                foreach (Instruction ins in new[] { Instruction.Create(OpCodes.Ldarg_0), Instruction.Create(OpCodes.Ldarg_0), Instruction.Create(OpCodes.Ldfld, field), Instruction.Create(OpCodes.Call, init) })
                {
                    il.InsertAfter(at, ins);
                    at = ins;
                }
            ctor.Body.OptimizeMacros();
        }
    }

    // ---- [ServerCallback], [ClientCallback] ----
    static void WeaveCallbacks(TypeDefinition type)
    {
        // Only [ServerCallback] and [ClientCallback] get a guard here. Mirror's weaver also guards
        // [Server] and [Client] methods, which log a warning before returning the default value.
        foreach (MethodDefinition method in type.Methods.Where(m => m.HasBody))
        {
            bool server = Attr(method, "ServerCallbackAttribute") is not null;
            if (!server && Attr(method, "ClientCallbackAttribute") is null) continue;
            MethodReference active = server ? serverActive : clientActive;
            MethodBody body = method.Body;
            Instruction first = body.Instructions[0];
            if (first.Operand is MethodReference m && m.FullName == active.FullName && first.Next?.OpCode.Code is Code.Brtrue or Code.Brtrue_S) continue;
            var guard = new List<Instruction> { Instruction.Create(OpCodes.Call, active), Instruction.Create(OpCodes.Brtrue, first) };
            TypeReference returns = method.ReturnType;
            if (returns.MetadataType == MetadataType.Void) { }
            else if (!returns.IsValueType && !returns.IsGenericParameter) guard.Add(Instruction.Create(OpCodes.Ldnull));
            else
            {
                var value = new VariableDefinition(returns);
                body.Variables.Add(value);
                body.InitLocals = true;
                guard.Add(Instruction.Create(OpCodes.Ldloca, value));
                guard.Add(Instruction.Create(OpCodes.Initobj, returns));
                guard.Add(Instruction.Create(OpCodes.Ldloc, value));
            }
            guard.Add(Instruction.Create(OpCodes.Ret));
            foreach (Instruction ins in guard) body.GetILProcessor().InsertBefore(first, ins);
        }
    }

    // ---- helpers ----
    static CustomAttribute Attr(ICustomAttributeProvider provider, string name)
        => provider.CustomAttributes.FirstOrDefault(a => a.AttributeType.FullName == "Mirror." + name);

    static T Arg<T>(CustomAttribute attr, string name, T fallback)
    {
        foreach (CustomAttributeNamedArgument a in attr.Fields.Concat(attr.Properties))
            if (a.Name == name) return (T)a.Argument.Value;
        return fallback;
    }

    static bool DerivesFrom(TypeReference type, string baseName, bool orIs = false)
    {
        if (orIs && type.FullName == baseName) return true;
        for (TypeReference t = type.Resolve()?.BaseType; t is not null; t = t.Resolve()?.BaseType)
            if (t.FullName == baseName) return true;
        return false;
    }

    static TypeDefinition MirrorType(string name) => stubs.GetType(name) ?? throw new WeaveError($"{name} not found in {stubs.Name}.");
    static TypeReference Ref(string name) => module.ImportReference(MirrorType(name));

    static MethodReference Import(string type, string method, int parameters = -1)
        => module.ImportReference(MirrorType(type).Methods.Single(m => m.Name == method && (parameters < 0 || m.Parameters.Count == parameters)));

    static MethodReference Generic(MethodReference method, TypeReference argument)
    {
        var instance = new GenericInstanceMethod(method);
        instance.GenericArguments.Add(argument);
        return instance;
    }
}
